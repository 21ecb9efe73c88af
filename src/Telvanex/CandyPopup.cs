/*
 * Registers the shown popup on the shared base, whose Escape handling closes it first.
 */
using UnityEngine;

namespace Telvanex {

public class CandyPopup : MonoBehaviour
{
	public virtual void Show(){
		CandyBase.instance.currentPopup = this;
	}
	
	public virtual void Close(){
		CandyBase.instance.currentPopup = null;
	}
}

}
