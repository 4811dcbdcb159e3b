/*
 * Forwards this object's trigger enter, stay and exit messages to subscribers, through events that
 * wrap private delegates. Unity sends these only when a collider is a trigger and a Rigidbody is
 * involved.
 */
using UnityEngine;

namespace MobileGameDemo
{
	public class RegionTriggerScripts : MonoBehaviour {
		
		public delegate void TriggerEventDelegate(Collider collider);

	    private TriggerEventDelegate TriggerEnter;
	    private TriggerEventDelegate TriggerStay;
	    private TriggerEventDelegate TriggerExit;

        public event TriggerEventDelegate TriggerEnterEvent
        {
            add { TriggerEnter += value; }
            remove { TriggerEnter -= value; }
        }

        public event TriggerEventDelegate TriggerStayEvent
        {
            add { TriggerStay += value; }
            remove { TriggerStay -= value; }
        }

        public event TriggerEventDelegate TriggerExitEvent
        {
            add { TriggerExit += value; }
            remove { TriggerExit -= value; }
        }
	
	    protected void OnTriggerEnter(Collider collider)
	    {
		    if(TriggerEnter != null)
		    {
			    TriggerEnter(collider);
		    }
	    }
	
	    protected void OnTriggerExit(Collider collider)
	    {
		    if(TriggerExit != null)
		    {
			    TriggerExit(collider);
		    }
	    }
	    protected void OnTriggerStay(Collider collider)
	    {
		    // Stay arrives on every physics step while the collider remains inside, so subscribers
		    // here run often.
		    if(TriggerStay != null)
		    {
			    TriggerStay(collider);
		    }
	    }
	}
}
