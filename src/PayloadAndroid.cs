/*
 * Holds a purchase's JSON and signature; the default constructor sets both to empty strings.
 */
using UnityEngine;

public class PayloadAndroid
{
	public string json;
	public string signature;

	public PayloadAndroid()
	{
		json = signature = "";
	}

	public PayloadAndroid(string _json, string _signature)
	{
		json = _json;
		signature = _signature;
	}
}
