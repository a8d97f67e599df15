// Plain stand-ins for the services, not rebuilt: Unity Ads (always ready, every ad finishes), Ultimate Mobile billing
// (connects; every purchase answers unpaid) and game services sign-in, Everyplay recording; and two namespaces only named in a using.
using UnityEngine;

namespace UnityEngine.Advertisements {
	/// <summary>
	/// Imitates the ad, billing, game-service and recording calls with nothing behind them: an ad
	/// is ready after Initialize and always finishes, billing connects at once and every purchase
	/// reports failure, and recording only flips a flag.
	/// </summary>
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public System.Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;

		public static void Initialize(string gameId) {
			initialized = true;
		}

		public static bool IsReady(string placement) {
			return initialized;
		}

		public static void Show(string placement, ShowOptions options) {
			Debug.Log("Ad shown: " + placement);
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}

namespace UnityEngine.UI { }

namespace Pathfinding { }

namespace SA.Common.Pattern {
	public class Singleton<T> where T : new() {
		public static readonly T Instance = new T();
	}
}

public class UM_BillingConnectionResult {
	public bool isSuccess;
}

public class UM_InAppProduct {
	public string id;
}

public class UM_PurchaseResult {
	public bool isSuccess;
	public UM_InAppProduct product;
}

public class UM_InAppPurchaseManager {
	public static UM_InAppPurchaseManager Client = new UM_InAppPurchaseManager();
	public event System.Action<UM_BillingConnectionResult> OnServiceConnected;
	public event System.Action<UM_PurchaseResult> OnPurchaseFinished;
	public bool IsConnected { get; protected set; }

	public void Connect() {
		IsConnected = true;
		OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
	}

	public virtual void Purchase(string productId) {
		Debug.Log("Store: " + productId + " was not paid");
		FinishPurchase(new UM_PurchaseResult { isSuccess = false, product = new UM_InAppProduct { id = productId } });
	}

	protected void FinishPurchase(UM_PurchaseResult r) {
		OnPurchaseFinished?.Invoke(r);
	}
}

public class UM_GameServiceManager {
	public bool IsConnected;

	public void Connect() {
		IsConnected = true;
		Debug.Log("Game service signed in");
	}
}

public static class Everyplay {
	static bool recording;

	public static bool IsRecording() {
		return recording;
	}

	public static void StartRecording() {
		recording = true;
	}

	public static void StopRecording() {
		recording = false;
	}

	public static void ShowSharingModal() {
		Debug.Log("Sharing dialog opened");
	}
}
