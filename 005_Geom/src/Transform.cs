/*
 * Holds an accumulated translation point and rotation angle; Add applies a further offset and turn
 * and wraps the angle back into range.
 */
using System;

namespace Geom {
    public class Transform {
        #region Constructors
        public Transform() {
            Translation = new Pnt();
        }

        /// <summary>
        /// The rotation is stored as given here, without the wrapping that Add applies.
        /// </summary>
        public Transform(Pnt xlat, Double rot) {
            Translation = new Pnt(xlat);
            Rotation = rot;
        }
        #endregion // Constructors

        #region Fields
        private Pnt _translation;

        private Double _rotation;
        #endregion // Fields

        #region Properties
        public Pnt Translation {
            get {
                return _translation;
            }
            set {
                _translation = value;
            }
        }

        public Double Rotation {
            get {
                return _rotation;
            }
            set {
                _rotation = value;
            }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// The stored point is translated in place, then the angle wraps by one turn: 350 + 20
        /// becomes 10 and -30 becomes 330, but 0 + 800 ends as 440.
        /// </summary>
        public void Add(Pnt delta, Double rot) {
            Translation.Translate(delta);
            Rotation += rot;
            if (Rotation < 0) {
                Rotation += 360;
            }
            if (Rotation >= 360) {
                Rotation -= 360;
            }
        }
        #endregion // Methods
    }
}
