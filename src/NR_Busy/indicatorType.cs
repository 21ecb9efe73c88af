/*
 * Lists the three indicator styles: circle, line and upDownLine.
 */
using UnityEngine;

namespace NR_Busy
{
	public enum indicatorType{circle,line,upDownLine};
}
