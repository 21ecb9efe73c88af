/*
 * Shared enums for ad vendors, external actions, Fyber load queue entries and slide directions.
 */
using UnityEngine;
using DG.Tweening;

namespace Telvanex
{
	#region Enums
	public enum CandyAdVendor { NONE, FYBER }
	public enum CandyExternal { NONE, LIKE_US, LIKE_APPS, FOLLOW_US, RATE, INCENTIVIZED_SHARE }
	public enum CandyFyberLoadQueue { BANNER, INTERSTITIAL, REWARDED_VIDEO }
	public enum CandySlideDirection { Up, Down, Left, Right };
	#endregion
}
