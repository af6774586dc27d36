/*
 * Builds a relative picture path for a Facebook ID and adds width, height and type query
 * parameters only when they are given.
 */
using UnityEngine;

public class Util : ScriptableObject
{
	public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		var url = string.Format("/{0}/picture", facebookID);

		var query = width != null ? "&width=" + width.ToString() : "";
		query += height != null ? "&height=" + height.ToString() : "";
		query += type != null ? "&type=" + type : "";
		if (query != "")
			url += ("?g" + query);
		return url;
	}
}
