/*
 * Exposes two native steam_api functions as static extern methods using the Winapi calling
 * convention.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class ISteamUser
{
	#region Methods

	[DllImport ("steam_api", EntryPoint = "GetHSteamUser", CallingConvention = CallingConvention.Winapi)]
	public static extern System.Int32 GetHSteamUser();

	/// <summary>
	/// Marshals the native return value to a managed bool.
	/// </summary>
	[DllImport ("steam_api", EntryPoint = "BLoggedOn", CallingConvention = CallingConvention.Winapi)]
	public static extern bool BLoggedOn();
	
	#endregion
}
