/*
 * Extension methods that forward to MiniJSON2's encoder and decoder. Decoding uses an as cast, so
 * JSON whose top level has a different shape yields null rather than throwing.
 */
using UnityEngine;
using System.Collections.Generic;  
using System.Collections;

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON2.jsonEncode( obj );
	}
	
	
	public static string toJson(this Dictionary<string,string> obj)
	{
		return MiniJSON2.jsonEncode( obj );
	}


	public static ArrayList arrayListFromJson(this string json)
	{
		return MiniJSON2.jsonDecode( json ) as ArrayList;
	}


	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON2.jsonDecode( json ) as Hashtable;
	}
}
