/*
 * On Start, when the static isIphoneX check returns true, sets this object's RectTransform anchors
 * to full width with fixed vertical insets.
 */
using UnityEngine;

public class iPhoneXPanelFix : MonoBehaviour
{
	void Start() 
	{
		if (isIphoneX() ) 
		{
			RectTransform rt = GetComponent<RectTransform>();
			Vector2 anchorMin = new Vector2(0.042666666f, 0.04187192f);
			Vector2 anchorMax = new Vector2(0.9573333f, 0.9458128f);
			anchorMin.x = 0;
			anchorMax.x = 1;
			rt.anchorMin = anchorMin;
			rt.anchorMax = anchorMax;
		}
	}

	public static bool isIphoneX()
	{
		return false;
	}
}
