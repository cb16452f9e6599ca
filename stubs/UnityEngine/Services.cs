// Stand-in for the engine's ad service and for the phone's Java bridge. No ad is shown and no
// Java runs: the ad service reports every placement finished once it is initialised, and Java
// objects keep the calls made on them and print a call that starts something.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public enum PlacementState { Ready, NotAvailable, Disabled, Waiting, NoFill }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		public static void Initialize(string gameId, bool testMode) { initialized = true; }
		public static bool IsReady(string placementId) => initialized;
		public static PlacementState GetPlacementState(string placementId) => initialized ? PlacementState.Ready : PlacementState.NotAvailable;
		public static void Show(string placementId, ShowOptions showOptions) { showOptions.resultCallback?.Invoke(ShowResult.Finished); }
	}
}

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;
		readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		static string Text(string method, object[] args) => method + "(" + string.Join(", ", args) + ")";

		public void Call(string methodName, params object[] args) { Debug.Log(this + "." + Text(methodName, args)); }

		public T Call<T>(string methodName, params object[] args)
		{
			calls.Add(Text(methodName, args));
			return (T)(object)this;
		}

		public T GetStatic<T>(string fieldName) => (T)(typeof(T) == typeof(string) ? fieldName : (object)new AndroidJavaObject(className + "." + fieldName));

		public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(className + "." + Text(methodName, args));

		public override string ToString() => className + (calls.Any() ? "[" + string.Join(", ", calls) + "]" : "");
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
