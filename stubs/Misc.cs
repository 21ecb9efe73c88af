// Stand-ins for two scene components: the camera blur image effect of Unity's Standard Assets
// (only switched on and off) and the busy indicator of NR_Busy (a flag the host may show).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
	public class BlurOptimized : MonoBehaviour {
	}
}

namespace NR_Busy {
	public class BusyIndicator : MonoBehaviour {
		public bool isOn;

		public void turnOn() {
			isOn = true;
		}

		public void turnOff() {
			isOn = false;
		}
	}
}
