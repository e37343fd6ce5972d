// Stand-in for Voxel Busters Native Plugins (VoxelBusters.NativePlugins): the cloud key-value store
// kept on this machine (the host plays another device), game services that sign in at once and keep
// what is reported, and network connectivity that the host switches.
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

// the plugin's entry point, outside its namespace as in the plugin
public static class NPBinding
{
	public static CloudServices CloudServices = new CloudServices();
	public static GameServices GameServices = new GameServices();
	public static NetworkConnectivity NetworkConnectivity = new NetworkConnectivity();

	static NPBinding()
	{
		Host.resetting += () => { CloudServices = new CloudServices(); GameServices = new GameServices(); NetworkConnectivity = new NetworkConnectivity(); };
	}
}

namespace VoxelBusters.NativePlugins
{
	public enum eCloudDataStoreValueChangeReason { SERVER }

	public class Achievement { }

	public class AchievementDescription { }

	public class CloudServices
	{
		public delegate void KeyValueStoreDidChangeExternally(eCloudDataStoreValueChangeReason reason, string[] changedKeys);
		public static event KeyValueStoreDidChangeExternally KeyValueStoreDidChangeExternallyEvent;

		Dictionary<string, string> values = new Dictionary<string, string>();

		public void SetLong(string key, long value) { values[key] = value.ToString(); }
		public void SetString(string key, string value) { values[key] = value; }
		public long GetLong(string key) { long.TryParse(GetString(key), out long value); return value; }
		public string GetString(string key) { return values.TryGetValue(key, out string value) ? value : null; }

		// the host: a value changed on another device reaches this one
		public void changeFromAnotherDevice(string key, string value)
		{
			values[key] = value;
			KeyValueStoreDidChangeExternallyEvent?.Invoke(eCloudDataStoreValueChangeReason.SERVER, new[] { key });
		}
	}

	public class LocalUser
	{
		public delegate void AuthenticationCompletion(bool success, string error);
		public delegate void SignOutCompletion(bool success, string error);

		public bool IsAuthenticated { get; private set; }
		public void Authenticate(AuthenticationCompletion onCompletion) { IsAuthenticated = true; onCompletion(true, null); }
		public void SignOut(SignOutCompletion onCompletion) { IsAuthenticated = false; onCompletion(true, null); }
	}

	public class GameServices
	{
		public delegate void GameServiceViewClosed(string error);
		public delegate void LoadAchievementDescriptionsCompletion(AchievementDescription[] descriptions, string error);
		public delegate void ReportProgressCompletion(bool success, string error);

		public LocalUser LocalUser = new LocalUser();
		public List<string> reported = new List<string>();

		public bool IsAvailable() { return true; }
		public void LoadAchievementDescriptions(LoadAchievementDescriptionsCompletion onCompletion) { onCompletion(new AchievementDescription[0], null); }
		public void ShowAchievementsUI(GameServiceViewClosed onCompletion) { Debug.Log("Game services: achievements view"); onCompletion(null); }
		public void ReportProgressWithGlobalID(string globalID, double percentCompleted, ReportProgressCompletion onCompletion)
		{
			reported.Add(globalID);
			onCompletion(true, null);
		}
	}

	public class NetworkConnectivity
	{
		public delegate void NetworkConnectivityChanged(bool isConnected);
		public static event NetworkConnectivityChanged NetworkConnectivityChangedEvent;

		internal bool connected = true;

		// the first report comes on a later frame
		public void Initialise() { Host.nextFrame.Add(() => NetworkConnectivityChangedEvent?.Invoke(connected)); }

		// the host: the network goes off or on
		public void setConnected(bool isConnected)
		{
			connected = isConnected;
			NetworkConnectivityChangedEvent?.Invoke(connected);
		}
	}
}
