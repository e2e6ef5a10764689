/*
 * Moves a rigidbody character relative to the camera and tilts its model to fit the ground it
 * stands on. Update runs each frame: it reads input, handles the free-camera and Escape toggles,
 * and starts jumps. FixedUpdate turns the stored input into velocity while grounded, applies
 * gravity while airborne and eases the model toward a target rotation. The collision callbacks set
 * the shared _grounded flag and the _above ground normal. FixedUpdate reads these for
 * slope-following movement and tilt, and _jumping keeps the jump's own contact from re-grounding
 * the body.
 */
using UnityEngine;
using System;

namespace _3D_Games
{
    public class Movements : MonoBehaviour
    {
        [SerializeField] private Transform _camera;
        [SerializeField] private GameObject _model;
        [SerializeField] private Transform _center;
        [SerializeField] private Transform _forward;
        private const float Epsilon = 0.001f;
        private const float MoveSpeed = 20f;
        /// <summary>
        /// Unit direction of the last movement on the ground plane: x is world X and y is world Z.
        /// Jumps are launched along it.
        /// </summary>
        private Vector2 _orientation = new Vector2(0, 1);
        private Quaternion _targetRotation;
        /// <summary>
        /// Last ground normal. It starts as straight up, so before the first contact the slope
        /// projection divides by 1 and leaves the direction flat.
        /// </summary>
        private Vector3 _above = Vector3.up;
        public float JumpHeight;
        public float JumpDist;
        /// <summary>
        /// Set when a jump starts, so the next OnCollisionStay is skipped instead of grounding the
        /// body on the contact it is leaving.
        /// </summary>
        private bool _jumping;
        private int _nbCollider;
        public float Gravity;
        private float _horizontalInput;
        private float _verticalInput;
        [SerializeField] private Rigidbody _body;
        private bool _grounded = true;
        private bool _disabledFreeCam;
        private bool _disabledOptions;

        void Update()
        {
            if (Utilities.GameInputManager.GetKeyDown("FreeCam"))
            {
                // Zeroing input matters because Update returns early while a toggle is on. Without
                // it, FixedUpdate would keep moving with the last stored values.
                _disabledFreeCam = !_disabledFreeCam;
                _horizontalInput = 0;
                _verticalInput = 0;
            }

            // Mirrors the Escape handling in Options, which opens its menu on the same key.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _disabledOptions = !_disabledOptions;
                _horizontalInput = 0;
                _verticalInput = 0;
            }

            if (_disabledFreeCam || _disabledOptions)
                return;

            _horizontalInput = Utilities.GameInputManager.GetAxis("Horizontal");
            _verticalInput = Utilities.GameInputManager.GetAxis("Vertical");

            // Diagonal input is scaled by about 1/√2, so (1, 1) becomes (0.7071, 0.7071), a vector
            // of length 1.
            if (Math.Abs(_horizontalInput) > Epsilon && Math.Abs(_verticalInput) > Epsilon)
            {
                _horizontalInput *= 0.7071f;
                _verticalInput *= 0.7071f;
            }
                
            // A jump needs the grounded flag. Horizontal speed is the orientation times JumpDist,
            // and vertical speed is JumpHeight.
            if (Utilities.GameInputManager.GetKeyDown("Jump") && _grounded)
            {
                _jumping = true;
                _body.velocity = new Vector3(_orientation.x * JumpDist, JumpHeight, _orientation.y * JumpDist);
                _grounded = false;
            }
        }

        private void FixedUpdate()
        {
            // A body that falls below -25 is moved 100 units up, so y = -26 becomes y = 74.
            if (_body.position.y < -25)
                _body.position += new Vector3(0, 100, 0);
            
            if (_grounded)
            {
                if (Math.Abs(_horizontalInput) > Epsilon || Math.Abs(_verticalInput) > Epsilon)
                {
                    // Camera yaw relative to body yaw, converted from degrees to radians. For
                    // example, camera 90 and body 0 give π/2.
                    float angle = (_camera.localEulerAngles.y -
                                   _body.transform.localEulerAngles.y) / 180 * Mathf.PI;
                    
                    // Rotates the input by that angle. At π/2, pure vertical input 1 gives (1, 0),
                    // so "forward" points along +X.
                    _orientation = new Vector2(
                        Mathf.Sin(angle) * _verticalInput + Mathf.Cos(angle) * _horizontalInput,
                        Mathf.Cos(angle) * _verticalInput - Mathf.Sin(angle) * _horizontalInput
                    ).normalized;
                    
                    Vector3 sideVelocity = new Vector3(_orientation.x, 0, _orientation.y);
                    Vector3 n = _above;
                    // Picks the y that makes the direction perpendicular to the ground normal, so
                    // the body follows the slope. A flat normal (0,1,0) gives y = 0. n.y stays
                    // positive because grounding only accepts normals within 52° of up.
                    Vector3 normalized = new Vector3(sideVelocity.x, -(n.x * sideVelocity.x + n.z * sideVelocity.z) / n.y, sideVelocity.z);
                    normalized.Normalize();
                    
                    // Subtracting Gravity presses the body onto the ground. The clamp to [-100,
                    // 0.5] limits how fast it can rise on uphill slopes.
                    _body.velocity = new Vector3(
                        normalized.x * MoveSpeed,
                        Mathf.Clamp(normalized.y * MoveSpeed - Gravity, -100, 0.5f),
                        normalized.z * MoveSpeed
                    );
                    
                    // Only the yaw of the movement direction is taken. The pitch and roll already
                    // in the target, which come from the ground tilt, are kept.
                    Vector3 rotation = Quaternion.LookRotation(new Vector3(_orientation.x, 0, _orientation.y), Vector3.up).eulerAngles;
                    Vector3 euler = _targetRotation.eulerAngles;
                    
                    _targetRotation = Quaternion.Euler(new Vector3(euler.x, rotation.y, euler.z));
                }
                else
                {
                    // With no input on the ground, the body stops completely, vertical speed
                    // included.
                    _body.velocity = new Vector3(0, 0, 0);
                }
            }
            else
            {
                // While airborne, Gravity is taken off each physics step until vertical speed
                // reaches about -50.
                _body.velocity -= new Vector3(0, _body.velocity.y > -50 ? Gravity : 0, 0);
            }

            UpdateRotation();
        }

        private void UpdateRotation()
        {
            // Called from FixedUpdate, where Time.deltaTime equals the fixed step. The model
            // therefore moves a fraction of 10 × step toward the target each step.
            _model.transform.rotation = Quaternion.Lerp(_model.transform.rotation, _targetRotation, Time.deltaTime * 10f);
        }

        void OnCollisionStay(Collision other)
        { 
            if (_jumping)
            {
                _jumping = false;
                return;
            }
                
            // Contacts steeper than 52° from up do not ground the player.
            if (Vector3.Angle(other.GetContact(0).normal, Vector3.up) > 52)
                return;
            
            _grounded = true;
            _above = other.GetContact(0).normal;
            
            // The model's forward axis is projected onto the new ground plane with the same
            // formula as the movement. LookRotation then uses it with the contact normal as up to
            // tilt the model.
            Vector3 vector = _forward.position - _center.position;
            Vector3 n = _above;
            Vector3 v = new Vector3(vector.x, -(n.x * vector.x + n.z * vector.z) / n.y, vector.z);
            
            _targetRotation = Quaternion.LookRotation(v, other.GetContact(0).normal);
        }

        void OnCollisionExit()
        {
            // Leaving a surface cuts horizontal speed to a third, for example 20 to about 6.67.
            _body.velocity = new Vector3(_body.velocity.x / 3, _body.velocity.y, _body.velocity.z / 3);
            _grounded = false;
        }
    }
}
