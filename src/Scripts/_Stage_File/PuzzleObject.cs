/*
 * Base class for objects that serialize to a Hashtable and exchange themselves with the server.
 * QueryToServer is a coroutine that builds the request from the user credentials plus the
 * subclass's own EncodeTo fields. It signs the JSON with MD5, Base64-encodes it and POSTs it, then
 * waits up to 20 seconds. On success it feeds the reply to DecodeFrom; otherwise it sets
 * PuzzleModel.Singleton.Message and calls the error callback. AssignFrom reuses the same
 * encode/decode pair to copy one object into another.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public abstract class PuzzleObject
{
	public delegate void PostQueryProcess(PuzzleObject thisObj);
	public delegate void ErrorProcess(PuzzleObject thisObj, string errorMessage);

	public abstract void DecodeFrom(Hashtable ht);
	public abstract void EncodeTo(Hashtable ht);

	#region MD5
	/// <summary>
	/// The JSON is hashed while it still contains this exact text, and the text is then replaced by
	/// the resulting MD5.
	/// </summary>
	public static string MD5_CRYPTO	{
		get { return "[[[<(#*~THIS_IS_HASH_MD5~*#)>]]]"; }
	}
	#endregion

	#region JSON
	/// <summary>
	/// Must be run as a coroutine, because it yields once per frame while waiting. EncodeTo
	/// receives the hashtable that already holds Action, Hash and User, so an override that Adds
	/// one of those keys throws.
	/// </summary>
	public virtual IEnumerator QueryToServer(
		string actionName,
		string successMessage = null,
		PostQueryProcess postProcess = null,
		ErrorProcess errorProcess = null)
	{
		Hashtable htUser = new Hashtable();
		htUser.Add("ID", PuzzleModel.Singleton.User.ID);
		htUser.Add("Password", PuzzleModel.Singleton.User.Password);
		htUser.Add("UniqID", PuzzleModel.Singleton.User.UniqID);

		Hashtable htAll = new Hashtable();
		htAll.Add("Action", actionName);
		htAll.Add("Hash", MD5_CRYPTO);
		htAll.Add("User", htUser);

		EncodeTo(htAll);

		string json = MiniJSON.JsonEncode(htAll);
		string md5 = Utilities.MD5(json);
		json = json.Replace(MD5_CRYPTO, md5);
		json = Utilities.Base64Encode(json);

		WWW www = null;
		try
		{
			www = new WWW(PuzzleModel.Singleton.JsonURL, System.Text.Encoding.UTF8.GetBytes(json), PuzzleModel.GetWWWHeader());
		}
		catch (Exception e)
		{
			if (errorProcess != null) errorProcess(this, "Connection failed. " + e.Message);
			
			yield break;
		}

		// The timeout counts frame time, not wall-clock time, so it stops after roughly 20 seconds
		// of frames.
		float elapsedTime = 0f;
		while (!www.isDone)
		{
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= 20f)
				break;

			yield return 0;
		}
		
		if (!www.isDone)
		{
			PuzzleModel.Singleton.Message = "서버와의 연결이 실패되었습니다.";
			www.Dispose();
			if (errorProcess != null) errorProcess(this, "Connection timeout.");

			yield break;
		}

		// The catch also traps exceptions thrown by DecodeFrom and postProcess, and reports them
		// as wrong packets.
		try
		{
			string receive = Utilities.Base64Decode(www.text);

			Stopwatch sw = new Stopwatch();
			sw.Start();

			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(receive);

			sw.Stop();
			UnityEngine.Debug.Log("Length=" + www.text.Length + ", JSON ENCODING TIME=" + sw.ElapsedMilliseconds.ToString() + "ms");

			if (ht != null && ReturnCode.SUCCESS == Convert.ToInt32(ht["Result"]))
			{
				// A Count of 0 replaces the success message, but DecodeFrom and postProcess still
				// run.
				if (ht.ContainsKey("Count") && Convert.ToUInt32(ht["Count"]) == 0)
					PuzzleModel.Singleton.Message = "요청한 결과가 없습니다.";
				else if (successMessage != null)
					PuzzleModel.Singleton.Message = successMessage;

				DecodeFrom(ht);

				if (postProcess != null) postProcess(this);
			}
			else if (ht != null && ReturnCode.WRONG_USER == Convert.ToInt32(ht["Result"]))
			{
				PuzzleModel.Singleton.Message = "잘못된 사용자 입니다.";
				if (errorProcess != null) errorProcess(this, "Wrong user.");
			}
			else if (ht != null && ReturnCode.ERROR_MESSAGE == Convert.ToInt32(ht["Result"]))
			{
				PuzzleModel.Singleton.Message = ht["Message"].ToString();
				if (errorProcess != null) errorProcess(this, PuzzleModel.Singleton.Message);
			}
			else if (errorProcess != null) errorProcess(this, "Wrong packets.");
		}
		catch (Exception e)
		{
			PuzzleModel.Singleton.Message = "서버로부터 잘못된 패킷이 전달되었습니다." + e.Message;
			if (errorProcess != null) errorProcess(this, "Wrong packets. " + e.Message);
			UnityEngine.Debug.Log(e.Message);

			yield break;
		}
	}
#endregion

	/// <summary>
	/// Copies by value through an Encode/Decode round trip, so only the fields that both methods
	/// handle carry over.
	/// </summary>
	public void AssignFrom(PuzzleObject obj)
	{
		Hashtable ht = new Hashtable();
		obj.EncodeTo(ht);

		this.DecodeFrom(ht);
	}
}
