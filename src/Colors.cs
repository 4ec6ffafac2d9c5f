/*
 * Holds a fixed palette of hex colour strings and converts such strings into Unity colours.
 */
using UnityEngine;
using System;

public static class Colors
{
	public static Color HexToColor(string hex)
	{
		hex = hex.Replace ("0x", string.Empty);
		hex = hex.Replace ("#", string.Empty);
		// Alpha defaults to 255, and only an eight-digit string replaces it with its last pair.
		// For "#FF8000", the '#' is stripped, giving r 255, g 128, b 0, a 255. Fewer than six
		// digits make Substring throw.
		byte a = 255;
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		if (hex.Length == 8)
			a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b,a);
	}
	
	public static string [] colors = new string []{"FF7B7B96", "9AFF7B96", "857BFF96", "7BF9FF96" ,"FFF57B96", "FF00ED96", 
		"19FA0B9E", "FA7214A4", "BFF90D9F", "FF8E0064", "0001FF96", "008AFF96", "0800FF96", "FF7BEA64", "00FF4B64", "81323264",
		"BD985764", "486E2964", "286A5F64", "41397F64"};
	
	public static float alpha = 0.25f;
}
