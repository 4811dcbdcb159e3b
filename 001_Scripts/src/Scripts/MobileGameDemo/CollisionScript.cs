/*
 * Relays Unity's collision-enter, trigger-enter and trigger-exit messages for this object to
 * subscribers, through events that wrap private delegates. Subclasses can override the virtual
 * handlers. SetCollidableWith switches physics contacts between this object's collider and another
 * one on or off.
 */
using UnityEngine;

namespace MobileGameDemo
{
	public class CollisionScript : BaseScript
	{		
		public delegate void CollisionEventDelegate(Collision collision);
	    public delegate void TriggerEventDelegate(Collider collider);
		
		private CollisionEventDelegate CollisionEnter;
        private TriggerEventDelegate TriggerEnter;
        private TriggerEventDelegate TriggerExit;

        public event CollisionEventDelegate CollisionEnterEvent
		{
			add{CollisionEnter += value;}
			remove{CollisionEnter -= value;}
		}

        public event TriggerEventDelegate TriggerEnterEvent
        {
            add { TriggerEnter += value; }
            remove { TriggerEnter -= value; }
        }

        public event TriggerEventDelegate TriggerExitEvnet
        {
            add { TriggerExit += value; }
            remove { TriggerExit -= value; }
        }

		public void SetCollidableWith(Collider collider, bool enable)
		{
			// IgnoreCollision takes an ignore flag, so enable is negated: passing true lets the
			// two colliders collide again.
			Physics.IgnoreCollision(this.gameObject.collider, collider, !enable);
		}

        protected virtual void OnCollisionEnter(Collision collision)
        {
            // Each handler checks for subscribers first, as invoking a null delegate would throw.
            if (CollisionEnter != null)
            {
                CollisionEnter(collision);
            }
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            if (TriggerEnter != null)
            {
                TriggerEnter(collider);
            }
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            if (TriggerExit != null)
            {
                TriggerExit(collider);
            }
        }
	}
}
