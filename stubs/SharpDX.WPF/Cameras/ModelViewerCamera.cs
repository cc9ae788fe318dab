// Stand-in for SharpDX.WPF's ModelViewerCamera: a camera at Position looking at LookAt, with a
// perspective projection. It takes no mouse input, so the scalers set for input are not used.
namespace SharpDX.WPF.Cameras
{
    public class ModelViewerCamera
    {
        public ModelViewerCamera()
        {
            World = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public Vector3 Position { get; set; }
        public Vector3 LookAt { get; set; }

        public Matrix World { get; private set; }
        public Matrix Projection { get; private set; }

        public Matrix View
        {
            get { return Matrix.LookAtLH(Position, LookAt, Vector3.UnitY); }
        }

        public void SetViewParams(Vector3 eye, Vector3 lookAt)
        {
            Position = eye;
            LookAt = lookAt;
        }

        public void SetProjParams(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            Projection = Matrix.PerspectiveFovLH(fieldOfView, aspectRatio, nearPlane, farPlane);
        }

        public void SetScalers(float rotationScaler, float moveScaler)
        {
        }
    }
}
