using UnityEngine;

namespace Weapons.Projectiles
{
    public class FlameProjectile : ProjectileBase
    {
        public double destroyDeltaTime = 1.0f;
        private double destroyTime;
        private Transform _Origin;
        private string _Tag;
        private bool followingSpray = false;
        private InputHandler _PlayerInput;


        private void Awake()
        {
            // Default origin until InstantiateOrigin replaces it with the spray transform.
            _Origin = transform;
        }


        private void Start()
        {
            destroyTime = Time.time + destroyDeltaTime;
        }
        
        /// <summary>
        /// Attaches the projectile to the player's "FlamethrowerSpray" child and reads input from
        /// the player's InputHandler. Setting followingSpray lets FixedUpdate start following the spray.
        /// </summary>
        public void InstantiateOrigin(PlayerEntity player, Transform projectileOrigin, string nameTag)
        {
            _Origin = projectileOrigin.Find("FlamethrowerSpray");
            _Tag = nameTag;
            _Origin.gameObject.SetActive(true);
            
            _PlayerInput = player.transform.GetComponent<InputHandler>();
            destroyTime = Time.time + destroyDeltaTime;
            followingSpray = true;
        }

        private void FixedUpdate()
        {
            if (!followingSpray) return;

            if (!_PlayerInput) return;

            // While fire is held, the projectile copies the spray's pose every physics step. On
            // release, followingSpray clears and the spray is hidden, so nothing more happens until
            // InstantiateOrigin is called again.
            if (_PlayerInput.FireKeyPressed)
            {
                var projectileTransform = transform;
                projectileTransform.position = _Origin.position;
                projectileTransform.rotation = _Origin.rotation;
                _Origin.gameObject.SetActive(true);
                return;
            }
            
            if (followingSpray) { followingSpray = false; }
            _Origin.gameObject.SetActive(false);
        }


        protected override void PooledDestroy()
        {
            
        }
    }
}
