#pragma warning disable 0618

namespace Telvanex.A7
{
	public class PlusOne : UnityEngine.MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
		
		/// <summary>
		/// Destroys the whole GameObject, not only this component, at the end of the frame.
		/// </summary>
		public void EndPlusOne()
		{
			Destroy(this.gameObject);
		}
	}
}
