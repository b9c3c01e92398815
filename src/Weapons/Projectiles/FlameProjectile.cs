using UnityEngine;

namespace Weapons.Projectiles
{
    public class FlameProjectile : ProjectileBase
    {
        public double destroyDeltaTime = 1.0f;
        private double destroyTime;
        private Transform _Origin;
        private string _Tag;
        private bool status = false;
        private InputHandler _Target;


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
        /// the player's InputHandler. Setting status lets FixedUpdate start following the spray.
        /// </summary>
        public void InstantiateOrigin(PlayerEntity player, Transform position, string nameTag)
        {
            _Origin = position.Find("FlamethrowerSpray");
            _Tag = nameTag;
            _Origin.gameObject.SetActive(true);
            
            _Target = player.transform.GetComponent<InputHandler>();
            destroyTime = Time.time + destroyDeltaTime;
            status = true;
        }

        private void FixedUpdate()
        {
            if (!status) return;

            if (!_Target) return;

            // While fire is held, the projectile copies the spray's pose every physics step. On
            // release, status clears and the spray is hidden, so nothing more happens until
            // InstantiateOrigin is called again.
            if (_Target.FireKeyPressed)
            {
                var tranform1 = transform;
                tranform1.position = _Origin.position;
                tranform1.rotation = _Origin.rotation;
                _Origin.gameObject.SetActive(true);
                return;
            }
            
            if (status) { status = false; }
            _Origin.gameObject.SetActive(false);
        }


        protected override void PooledDestroy()
        {
            
        }
    }
}
