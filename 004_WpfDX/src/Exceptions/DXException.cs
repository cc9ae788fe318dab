using System;

namespace WpfDX.Exceptions
{
    /// <summary>
    /// Base of the errors raised by the DirectX views; the app looks for it in an exception chain.
    /// </summary>
    public class DXException : Exception
    {
        public DXException(string message) : base(message) { }
        public DXException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The device failed or was lost.
    /// </summary>
    public class DXDeviceException : DXException
    {
        public DXDeviceException(string message) : base(message) { }
        public DXDeviceException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Setting up device states failed; the message carries the device-removed reason.
    /// </summary>
    public class DXDeviceInitializationException : DXDeviceException
    {
        public DXDeviceInitializationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// A renderer could not be initialised.
    /// </summary>
    public class DXRendererInitializationException : DXException
    {
        public DXRendererInitializationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// A shape could not be built from its source geometry, e.g. an empty triangulation.
    /// </summary>
    public class DXObjectCreationException : DXException
    {
        public DXObject DXObject { get; private set; }

        public DXObjectCreationException(string message, DXObject obj) : base(message)
        {
            DXObject = obj;
        }
    }
}
