/*
 * Base popup component whose Show and Close do nothing unless overridden.
 */
using UnityEngine;
using DG.Tweening;
using Telvanex;

public class CandyPopup : MonoBehaviour 
{
	public virtual void Show()
	{

	}

    public virtual void Close()
    {

    }
}
