/*
 * Collects every active touch for the current frame into one dictionary keyed by finger id.
 * Mouse-simulated touches come first, then the device's real touches, and the dictionary is
 * rebuilt on each Update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fusion.Gui
{
	public class Touches
	{
							//	Constructors

		public Touches()
		{
			this.All													= new Dictionary<int, TouchInfo>();
		}

							//	Properties

		public Dictionary<int, TouchInfo> All { get; private set; }
		public int Count { get { return this.All.Count; } }
		
							//	Public

		public void Update()
		{
			// Cleared every frame, so a finger appears only on the frames it is active.
			this.All.Clear();
			TouchInfo mouseTouch = new TouchInfo();
			if(mouseTouch.LoadFromMouse())
			{
				this.All.Add(mouseTouch.FingerId, mouseTouch);
				// Holding left Control while the mouse button is down adds a second, mirrored
				// pointer.
				if(Input.GetKey(KeyCode.LeftControl))
				{
					TouchInfo inverseMouseTouch = new TouchInfo();
					inverseMouseTouch.LoadFromMouse(true);
					
					if(Input.GetKeyUp(KeyCode.LeftControl))
						inverseMouseTouch.Phase = TouchPhase.Canceled;
					
					this.All.Add(inverseMouseTouch.FingerId, inverseMouseTouch);
				}
			}

			// Real touches are wrapped so their y is measured from the top, and each is added
			// under its Unity finger id.
			foreach(UnityEngine.Touch touch in Input.touches)
				this.All.Add(touch.fingerId, new TouchInfo(touch));
		}
	}
}
