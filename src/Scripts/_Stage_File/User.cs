/*
 * A server-side user account that maps its fields to and from a Hashtable, except IsLogined, which
 * stays local.
 */
using System;
using System.Collections;

public class User : PuzzleObject
{
	public uint UserNo = 0;

	public string ID = string.Empty;
	public string Password = string.Empty;
	public int Permission = 5;
	public string UniqID = string.Empty;
	public string Description = string.Empty;
	public bool IsLogined = false;

	public User()
	{
	}

	#region JSON STUFF
	public override void DecodeFrom(Hashtable ht)
	{
		// A missing key yields null. Convert then gives 0, but ToString throws, so ID, Password,
		// UniqID and Description must all be present.
		UserNo = Convert.ToUInt32(ht["UserNo"]);

		ID = ht["ID"].ToString();
		Password = ht["Password"].ToString();
		Permission = Convert.ToInt32(ht["Permission"]);
		UniqID = ht["UniqID"].ToString();
		Description = ht["Description"].ToString();
	}

	/// <summary>
	/// Hashtable.Add throws if the table already holds any of these keys.
	/// </summary>
	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("UserNo", UserNo);
		ht.Add("ID", ID);
		ht.Add("Password", Password);
		ht.Add("Permission", Permission);
		ht.Add("UniqID", UniqID);
		ht.Add("Description", Description);
	}
	#endregion
}
