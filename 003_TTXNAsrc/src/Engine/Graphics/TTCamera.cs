using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TTXNA.src.Util;

namespace TTXNA.src.Engine.Graphics
{
    /// <summary>
    /// Free-flying camera: move and turn calls only add to velocity, and Update applies them once
    /// and then zeroes them.
    /// </summary>
    public class TTCamera : TTUpdateable
    {
        private Matrix _viewMatrix, _projectionMatrix;

        private Vector3 _right;
	        private Vector3 _up;
	        public Vector3 _look;

	        private Vector3 _position;
	        private Vector3 _lookAt;

	        private Vector3 _velocity;
	        private Vector3 _angularVelocity;	

	        private float _fieldOfView = MathHelper.PiOver4;
	        private float _nearPlane = 0.1f;
	        private float _farPlane = 100000f;
	
	        private float _maxPitch = 0.96f;

	        private float _maxVelocity = 5f;

            /// <summary>
            /// A game time whose elapsed span is one second, so UpdateNow applies a full second of
            /// the queued velocity in one step.
            /// </summary>
            GameTime second = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, new TimeSpan(0,0,1));

        private float width, height,
			        _yaw, _pitch, _roll;

        private Vector3[] _frustumCorners;
        private Plane[] _frustumPlanes;

        /// <summary>
        /// The aspect ratio is a / b, so a zero height gives an infinite aspect and an unusable
        /// projection.
        /// </summary>
        public TTCamera(float a, float b) {
            width = a; height = b;
            _viewMatrix = Matrix.Identity;
            _projectionMatrix = Matrix.CreatePerspectiveFieldOfView(_fieldOfView, a / b, _nearPlane, _farPlane);

            _position = new Vector3(15, 1, 15);
	        _velocity = Vector3.Zero;
	        _angularVelocity = Vector3.Zero;

            _look = new Vector3(-1, 0, -1);
            _up = Vector3.Up;

            _frustumCorners = new Vector3[8];

            _frustumPlanes = new Plane[6];
        }

        public void ChangeAspectRatio(float width, float height)
	    {
		    _projectionMatrix = Matrix.CreatePerspectiveFieldOfView(_fieldOfView, width / height, _nearPlane, _farPlane);
	    }

        public void Update(GameTime elapsedTime)
	    {
		    // Rotations
		    Vector3 a = _angularVelocity * (float) elapsedTime.ElapsedGameTime.TotalSeconds;

            // Heading
		    _look = Vector3.Transform(_look, Matrix.CreateRotationY(a.Y));

		    // Kept so a pitch step that would tip the look vector past _maxPitch can be undone.
		    Vector3 oldLook = _look;
            // Pitch
		    _look = Vector3.Transform(_look, Matrix.CreateFromAxisAngle(_right, a.X));
		    // With a unit look vector, Y is the sine of the pitch, so 0.96 stops it at about 74
		    // degrees up or down and keeps it clear of the up vector used by CreateLookAt.
		    if (Math.Abs(_look.Y) > _maxPitch)
			    _look = oldLook;

		    _look.Normalize();
		    // _right is first set here, so pitch in the first Update turns around a zero axis.
		    _right = Vector3.Cross(_look, Vector3.Up);

		    _angularVelocity = Vector3.Zero;

		    // Movement
		    float n = _velocity.Length();
		    // Caps speed, not each axis: a velocity of (6, 0, 8) has length 10 and, with a cap of
		    // 5, becomes (3, 0, 4).
		    if (n > _maxVelocity)
		    {
				    _velocity /= n / _maxVelocity;
		    }

		    _position += _velocity * (float)elapsedTime.ElapsedGameTime.TotalSeconds;
		    _lookAt = _position + _look;

		    // Velocity and angular velocity last only one frame, so movement calls must be
		    // repeated every frame to keep moving.
		    _velocity = Vector3.Zero;

		    _viewMatrix = Matrix.CreateLookAt(_position, _lookAt, Vector3.Up);

            // The frustum planes depend on the new view matrix, so this must come after it.
            ComputeViewFrustum();
	    }

        public void UpdateNow()
        {
            Update(second);
        }

        public void MoveForward(float units)
	    {
            // Y is dropped after scaling, so when the camera looks down the ground move is shorter
            // than units.
            Vector3 n = _look * units;
            n.Y = 0;
            _velocity += n;
	    }

	    public void Strafe(float units)
	    {
		    _velocity += _right * units;
	    }

        public void Zoom(float units)
	    {
		    _velocity += _look * units;
	    }

	    public void UpDown(float units)
	    {
		    _velocity.Y += units;
	    }

	    public void AdjustYaw(float radians)
	    {
		    _angularVelocity.Y -= radians;
	    }

	    public void AdjustPitch(float radians)
	    {
		    _angularVelocity.X -= radians;
	    }

	    public void RotateAroundLook(float radians)
	    {
		    // Distance along _look to the ground plane y = 0; a horizontal look (Y = 0) makes this
		    // infinite.
		    float distance = _position.Y / -_look.Y;

		    Vector3 point = Vector3.Add(_position, Vector3.Multiply(_look, distance));
		    // Orbits the camera and its look vector around the ground point it is looking at,
		    // leaving the height unchanged.
		    Matrix transform = Matrix.CreateRotationY(radians);
		    Vector3 translatedCameraPosition = Vector3.Subtract(_position, point);
		    Vector3 rotatedCameraPosition = Vector3.TransformNormal(translatedCameraPosition, transform);
		    _position = Vector3.Add(point, rotatedCameraPosition);

		    _look = Vector3.TransformNormal(_look, transform);
	    }

        public void AdjustRoll(float radians)
	    {
            // _right is rebuilt from _look in each Update, so a roll only lasts until the next
            // Update.
            if (radians == 0f) return;
		    Matrix matrix = Matrix.CreateFromAxisAngle(_look, radians);
		    _right = Vector3.TransformNormal(_right, matrix);
		    _up = Vector3.TransformNormal(_up, matrix);
	    }

        private void ComputeViewFrustum()
        {

            Matrix m = _viewMatrix * _projectionMatrix;
            // The inverse of view times projection maps clip-space corners back into world space.
            Matrix.Invert(ref m, out m);

            // Corners with Z = 0 lie on the near plane and those with Z = 1 on the far plane,
            // following the XNA projection depth range.
            _frustumCorners[0] = new Vector3(-1, -1, 0);
            _frustumCorners[1] = new Vector3(1, -1, 0);
            _frustumCorners[2] = new Vector3(-1, 1, 0);
            _frustumCorners[3] = new Vector3(1, 1, 0);
            _frustumCorners[4] = new Vector3(-1, -1, 1);
            _frustumCorners[5] = new Vector3(1, -1, 1);
            _frustumCorners[6] = new Vector3(-1, 1, 1);
            _frustumCorners[7] = new Vector3(1, 1, 1);

            // Vector3.Transform divides by w, which is what brings the projected corners back into
            // world space.
            for (int i = 0; i < _frustumCorners.Length; i++)
            {
                _frustumCorners[i] = Vector3.Transform(_frustumCorners[i], m);
            }

            // Near
            _frustumPlanes[0] = new Plane(_frustumCorners[0], _frustumCorners[1], _frustumCorners[2]);

            // Far
            _frustumPlanes[1] = new Plane(_frustumCorners[6], _frustumCorners[7], _frustumCorners[5]);
            // Left
            _frustumPlanes[2] = new Plane(_frustumCorners[2], _frustumCorners[6], _frustumCorners[4]);
            // Right
            _frustumPlanes[3] = new Plane(_frustumCorners[7], _frustumCorners[3], _frustumCorners[5]);
            // Top
            _frustumPlanes[4] = new Plane(_frustumCorners[2], _frustumCorners[3], _frustumCorners[6]);
            // Bottom
            _frustumPlanes[5] = new Plane(_frustumCorners[1], _frustumCorners[0], _frustumCorners[4]);
        }

        /// <summary>
        /// The sphere counts as outside only when it lies wholly behind one plane, so objects
        /// across the edges are still seen.
        /// </summary>
        public bool IsInViewFrustum(TTObject unitToCheck)
        {
            for (int i = 0; i < _frustumPlanes.Length; i++)
                    if (_frustumPlanes[i].Normal.X * unitToCheck.GetPosition().X + _frustumPlanes[i].Normal.Y * unitToCheck.GetPosition().Y +
                        _frustumPlanes[i].Normal.Z * unitToCheck.GetPosition().Z + _frustumPlanes[i].D <= -unitToCheck.radius)
                        return false;
            return true;
        }

        public bool IsInViewFrustum(float x, float y, float z, float radius) 
        {
            for (int i = 0; i < _frustumPlanes.Length; i++)
                if (_frustumPlanes[i].Normal.X * x + _frustumPlanes[i].Normal.Y * y +
                    _frustumPlanes[i].Normal.Z * z + _frustumPlanes[i].D <= -radius)
                    return false;
            return true;
        }

        public bool IsInViewFrustum2(float x, float y, float z, float radius) 
        {
            float distance = 0;
            for (int i = 0; i < _frustumPlanes.Length; i++)
            {   
                // DotCoordinate is the same normal-dot-point plus D test as IsInViewFrustum,
                // written more briefly.
                distance = _frustumPlanes[i].DotCoordinate(new Vector3(x,y,z));
                if (distance <= -radius)
                    return false;
            }
            return true;
        }

        public float GetWidth()
        {
            return width;
        }

        public float GetHeight()
        {
            return height;
        }

        public float Heading
	    {
		    // _yaw, _pitch and _roll are never assigned here, so these three angles always read
		    // zero.
		    get { return MathHelper.ToDegrees(_yaw); }
	    }

	    public float Pitch
        {
		    get { return MathHelper.ToDegrees(_pitch); }
	    }

	    public float Roll
        {
		    get { return MathHelper.ToDegrees(_roll); }
	    }

	    public Matrix View
	    {
		    get { return _viewMatrix; }
	    }

	    public Matrix Projection
	    {
		    get { return _projectionMatrix; }
	    }

	    public Vector3 Position
	    {
		    get { return _position; }
                set { _position = value; }
	    }

	    /// <summary>
	    /// Update overwrites LookAt from the position and look vector, so a value set here does not
	    /// last.
	    /// </summary>
	    public Vector3 LookAt
	    {
		    get { return _lookAt; }
		    set { _lookAt = value; }
	    }

        public Vector3 Look
	    {
		    get { return _look; }
	    }

	    public float MaxVelocity
	    {
		    get { return _maxVelocity; }
		    set { this._maxVelocity = value; }
	    }

	    /// <summary>
	    /// The projection is built from _farPlane only in the constructor and ChangeAspectRatio, so
	    /// a new value has no effect before then.
	    /// </summary>
	    public float FarClipPlane
	    {
		    get { return _farPlane; }
		    set { this._farPlane = value; }
	    }

    }
}
