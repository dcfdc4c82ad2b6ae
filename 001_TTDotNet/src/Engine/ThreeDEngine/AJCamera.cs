using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace TTDotNet.Engine.ThreeDEngine
{
    /// <summary>
    /// Free-flying camera: move and turn calls add to velocity and apply it at once through
    /// UpdateNow, which then zeroes it. A camera that follows its LookAt builds its view in Update.
    /// </summary>
    public class AJCamera
    {
        private static readonly Vector3 Up = new Vector3(0, 1, 0);

        private Matrix _viewMatrix, _projectionMatrix;

        private Vector3 _right;
	        private Vector3 _up;
	        public Vector3 _look;

	        private Vector3 _position;
	        private Vector3 _lookAt;

	        private Vector3 _velocity;
	        private Vector3 _angularVelocity;	

	        private float _fieldOfView = (float)Math.PI / 4;
	        private float _nearPlane = 0.1f;
	        private float _farPlane = 100000f;
	
	        private float _maxPitch = 0.96f;

	        private float _maxVelocity = 5f;

            /// <summary>
            /// True for a camera that Update points from Position at LookAt (the vehicle camera);
            /// false for the free camera, which Update moves by the queued velocity.
            /// </summary>
            private bool _followLookAt;

        private float width, height,
			        _yaw, _pitch, _roll;

        private Vector3[] _frustumCorners;
        private Plane[] _frustumPlanes;

        /// <summary>
        /// The aspect is width / height, so a zero height gives an infinite aspect and an unusable
        /// projection. followLookAt makes Update look from Position at LookAt (the vehicle camera);
        /// the free camera gets no Update calls, so the constructor builds its first view.
        /// </summary>
        public AJCamera(float width, float height, bool followLookAt) {
            this.width = width; this.height = height;
            _followLookAt = followLookAt;
            _viewMatrix = Matrix.Identity;
            _projectionMatrix = Matrix.PerspectiveFovLH(_fieldOfView, width / height, _nearPlane, _farPlane);

            // The map is made after the camera, so the first view stands over tile (2, 2), which
            // every map has, and looks down across the map towards the town at (10, 10).
            _position = new Vector3(2, 8, 2);
	        _velocity = Vector3.Empty;
	        _angularVelocity = Vector3.Empty;

            _look = Vector3.Normalize(new Vector3(1, -1, 1));
            _up = Up;
            // Left-handed: right is Up x look. Set before the first pitch, which turns around it.
            _right = Vector3.Normalize(Vector3.Cross(Up, _look));

            _frustumCorners = new Vector3[8];

            _frustumPlanes = new Plane[6];

            Update();
        }

        public void ChangeAspectRatio(float width, float height)
	    {
		    _projectionMatrix = Matrix.PerspectiveFovLH(_fieldOfView, width / height, _nearPlane, _farPlane);
		    this.width = width; this.height = height;
	    }

        /// <summary>
        /// The vehicle camera looks from Position at LookAt, with the projection built from the
        /// current far plane; the free camera applies one second of the queued velocity.
        /// </summary>
        public void Update()
        {
            if (_followLookAt)
            {
                _look = Vector3.Normalize(Vector3.Subtract(_lookAt, _position));
                _projectionMatrix = Matrix.PerspectiveFovLH(_fieldOfView, width / height, _nearPlane, _farPlane);
                _viewMatrix = Matrix.LookAtLH(_position, _lookAt, Up);
                ComputeViewFrustum();
            }
            else
                UpdateNow();
        }

        private void Update(float elapsedSeconds)
	    {
		    // Rotations
		    Vector3 a = _angularVelocity * elapsedSeconds;

            // Heading
		    _look = Vector3.TransformNormal(_look, Matrix.RotationY(a.Y));

		    // Kept so a pitch step that would tip the look vector past _maxPitch can be undone.
		    Vector3 oldLook = _look;
            // Pitch
		    _look = Vector3.TransformNormal(_look, Matrix.RotationAxis(_right, a.X));
		    // With a unit look vector, Y is the sine of the pitch, so 0.96 stops it at about 74
		    // degrees up or down and keeps it clear of the up vector used by LookAtLH.
		    if (Math.Abs(_look.Y) > _maxPitch)
			    _look = oldLook;

		    _look.Normalize();
		    // The constructor sets the first _right, so no pitch turns around a zero axis.
		    _right = Vector3.Normalize(Vector3.Cross(Up, _look));

		    _angularVelocity = Vector3.Empty;

		    // Movement
		    float n = _velocity.Length();
		    // Caps speed, not each axis: a velocity of (6, 0, 8) has length 10 and, with a cap of
		    // 5, becomes (3, 0, 4).
		    if (n > _maxVelocity)
		    {
				    _velocity.Multiply(_maxVelocity / n);
		    }

		    _position += _velocity * elapsedSeconds;
		    _lookAt = _position + _look;

		    // Velocity and angular velocity last only one frame, so movement calls must be
		    // repeated every frame to keep moving.
		    _velocity = Vector3.Empty;

		    _viewMatrix = Matrix.LookAtLH(_position, _lookAt, Up);

            // The frustum planes depend on the new view matrix, so this must come after it.
            ComputeViewFrustum();
	    }

        public void UpdateNow()
        {
            Update(1f);
        }

        public void MoveForward(float units)
	    {
            // Y is dropped after scaling, so when the camera looks down the ground move is shorter
            // than units.
            Vector3 n = _look * units;
            n.Y = 0;
            _velocity += n;
            UpdateNow();
	    }

	    public void Strafe(float units)
	    {
		    _velocity += _right * units;
		    UpdateNow();
	    }

        public void Zoom(float units)
	    {
		    _velocity += _look * units;
		    UpdateNow();
	    }

	    public void UpDown(float units)
	    {
		    _velocity.Y += units;
		    UpdateNow();
	    }

	    public void AdjustYaw(float radians)
	    {
		    // Left-handed: a positive turn about Y turns the look to the right.
		    _angularVelocity.Y += radians;
		    UpdateNow();
	    }

	    public void AdjustPitch(float radians)
	    {
		    // Left-handed: a positive turn about _right turns the look down.
		    _angularVelocity.X += radians;
		    UpdateNow();
	    }

	    public void RotateAroundLook(float radians)
	    {
		    // Distance along _look to the ground plane y = 0. A look that does not point down meets
		    // no ground ahead, so the camera turns where it stands.
		    float distance = _look.Y < 0 ? _position.Y / -_look.Y : 0;

		    Vector3 point = Vector3.Add(_position, Vector3.Multiply(_look, distance));
		    // Orbits the camera and its look vector around the ground point it is looking at,
		    // leaving the height unchanged.
		    // Negated, so in left-handed space the orbit turns the way it did before.
		    Matrix transform = Matrix.RotationY(-radians);
		    Vector3 translatedCameraPosition = Vector3.Subtract(_position, point);
		    Vector3 rotatedCameraPosition = Vector3.TransformNormal(translatedCameraPosition, transform);
		    _position = Vector3.Add(point, rotatedCameraPosition);

		    _look = Vector3.TransformNormal(_look, transform);
		    UpdateNow();
	    }

        public void AdjustRoll(float radians)
	    {
            // _right is rebuilt from _look in each Update, so a roll only lasts until the next
            // Update.
            if (radians == 0f) return;
		    Matrix matrix = Matrix.RotationAxis(_look, radians);
		    _right = Vector3.TransformNormal(_right, matrix);
		    _up = Vector3.TransformNormal(_up, matrix);
	    }

        private void ComputeViewFrustum()
        {

            Matrix m = _viewMatrix * _projectionMatrix;
            // The inverse of view times projection maps clip-space corners back into world space.
            m = Matrix.Invert(m);

            // Corners with Z = 0 lie on the near plane and those with Z = 1 on the far plane,
            // following the Direct3D projection depth range.
            _frustumCorners[0] = new Vector3(-1, -1, 0);
            _frustumCorners[1] = new Vector3(1, -1, 0);
            _frustumCorners[2] = new Vector3(-1, 1, 0);
            _frustumCorners[3] = new Vector3(1, 1, 0);
            _frustumCorners[4] = new Vector3(-1, -1, 1);
            _frustumCorners[5] = new Vector3(1, -1, 1);
            _frustumCorners[6] = new Vector3(-1, 1, 1);
            _frustumCorners[7] = new Vector3(1, 1, 1);

            // Vector3.TransformCoordinate divides by w, which is what brings the projected corners
            // back into world space.
            for (int i = 0; i < _frustumCorners.Length; i++)
            {
                _frustumCorners[i] = Vector3.TransformCoordinate(_frustumCorners[i], m);
            }

            // In left-handed space these windings make every normal point into the frustum.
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
        public bool IsInViewFrustum(AJObject unitToCheck)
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
		    get { return Geometry.RadianToDegree(_yaw); }
	    }

	    public float Pitch
        {
		    get { return Geometry.RadianToDegree(_pitch); }
	    }

	    public float Roll
        {
		    get { return Geometry.RadianToDegree(_roll); }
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
	    /// The free camera's Update overwrites LookAt from the position and look vector, so a value
	    /// set here does not last there; the vehicle camera looks at it on its next Update.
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
	    /// The projection is built from _farPlane only in the constructor, ChangeAspectRatio and the
	    /// vehicle camera's Update, so a new value has no effect before then.
	    /// </summary>
	    public float FarClipPlane
	    {
		    get { return _farPlane; }
		    set { this._farPlane = value; }
	    }

        /// <summary>
        /// A frustum plane through three points: the normal of (b - a) x (c - a) and D.
        /// </summary>
        private struct Plane
        {
            public Vector3 Normal;
            public float D;

            public Plane(Vector3 a, Vector3 b, Vector3 c)
            {
                Normal = Vector3.Normalize(Vector3.Cross(Vector3.Subtract(b, a), Vector3.Subtract(c, a)));
                D = -Vector3.Dot(Normal, a);
            }

            public float DotCoordinate(Vector3 point)
            {
                return Vector3.Dot(Normal, point) + D;
            }
        }

    }
}
