/*
 * Forwards in-app billing requests from Unity to Java through Android.JAVABase, naming each Java
 * method with a private string constant. Each GameObject overload turns its target into the
 * object's name, or an empty string when it is null, then passes that name with the success and
 * failure method names to a string overload. Several calls that take a sku return early with
 * false, empty or nothing when it is null or empty, so no Java call is made. Query calls hand back
 * the Java side's bool or string directly. An instance only carries an IabActive value, read
 * through currentActive.
 */
using UnityEngine;

namespace ObleFen.Utilities
{
	/// <summary>
	/// 供不同平台處理 IAB 機制的抽象化介面
	/// </summary>
	public class IabHelper
	{  		
		/// <summary>
		/// Java method name used by pushOblefenDeatail; the string is sent as the name of the
		/// method to invoke.
		/// </summary>
		private const string PUSHOBLEFENDEATAILMETHOD              =	"pushOblefenDeatail";

		/// <summary>
		/// Java method name used by eraseOblefenDeatail, which sends no arguments.
		/// </summary>
		private const string ERASEOBLEFENDEATAILMETHOD              =	"eraseOblefenDeatail";

		/// <summary>
		/// 要求讀取商品詳情
		/// </summary>
		private const string REQUESTPRODUCTMETHOD 					= 	"requestProduct";
		
		/// <summary>
		/// 讀取擁有商品
		/// </summary>
		private const string REFRESHALLINVENTORY 					= 	"refreshAllInventory";
		
		/// <summary>
		/// 要求創建購買內購商品的視窗
		/// </summary>
		private const string TRYTOSTARTPURCHASEFLOWMETHOD 			= 	"tryToStartPurchaseFlow";
		
		/// <summary>
		/// 要求消耗商品，需接onSuccess，onFail，如不知道消耗的商品為何，可先執行refreshAllInventory
		/// </summary>
		private const string TRYTOCONSUMEPURCHASEMETHOD 			= 	"tryToConsumePurchase";
		
		/// <summary>
		/// 用來還原：遺失的儲值。某些收據應用程式報告已購買並不會擁有的項目。
		/// 例如，當處理退款等狀況。查詢的項目，沒有持有的上架拍賣。此方法會
		/// 結正當的差異，兌現無形資產，並取消已開啟的商品。
		/// </summary>
		private const string TRYTORESTOREVIRTUALPOINTMETHOD 		= 	"tryToRestoreVirtualPoint";
		
		/// <summary>
		/// 用來檢查是否持有商品
		/// </summary>
		private const string HASPRODUCTMETHOD 						= 	"hasProduct";
		
		/// <summary>
		/// 讀取商品的描述
		/// </summary>
		private const string GETPRODUCTDETAILMETHOD 				= 	"getProductDetail";
		
		/// <summary>
		/// 消除目前所持有的商品
		/// </summary>
		private const string ERASEPURCHASEWAITFORMETHOD				= 	"erasePurchaseWaitFor";
		
		/// <summary>
		/// 用來檢查是否所持的商品
		/// </summary>
		private const string HASPURCHASEWAITFORMETHOD				= 	"hasPurchaseWaitFor";
		
		/// <summary>
		/// 用來讀取商品資料
		/// </summary>
		private const string GETPROCESSPURCHASEMETHOD				= 	"getProcessPurchase";
		
		/// <summary>
		/// 用來讀取商品驗證
		/// </summary>
		private const string GETPROCESSPURCHASESIGNATUREMETHOD		= 	"getProcessPurchaseSignature";
		
		/// <summary>
		/// 用來讀取下個待處理的商品
		/// </summary>
		private const string GETNEXTPROCESSPURCHASEMETHOD			= 	"getNextProcessPurchase";
		
		/// <summary>
		/// 用來讀取是否支援購買系統
		/// </summary>
		private const string ISGOOGLEPLAYREADYMETHOD		  		= 	"isGooglePlayReady";

		
		
		/// <summary>
		/// Stays default(IabActive) when the constructor gets a value that IabActive does not
		/// define.
		/// </summary>
		private IabActive m_CurrentActive;
		
		public IabHelper (IabActive receivedActive)
		{
			// A value cast from an integer outside IabActive's members fails this check and is
			// ignored rather than stored.
			if(System.Enum.IsDefined(typeof(IabActive), receivedActive))
			{
				this.m_CurrentActive = receivedActive;
			}
		}
		
		public IabActive currentActive 
		{
			get {
				return this.m_CurrentActive;
			}
		}		

		/// <summary>
		/// Skips the call for a null or empty sku; otherwise sends sku, mall ID and type as one
		/// three-item object array, in that order.
		/// </summary>
		public static void pushOblefenDeatail(string pSku, int nMallID, string pType)
		{
            if (System.String.IsNullOrEmpty(pSku))
            {
                return;
            }
            Android.JAVABase.callCurrentJavaVoidMethod(PUSHOBLEFENDEATAILMETHOD, new object[3]{pSku, nMallID, pType});
        }

		public static void eraseOblefenDeatail()
		{
			Android.JAVABase.callCurrentJavaVoidMethod(ERASEOBLEFENDEATAILMETHOD);
		}

		/// <summary>
		/// 要求讀取商品詳情
		/// </summary>
		public static void requestProduct(GameObject theTargetObject, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			// Starts empty so that a null target still gives a name string rather than null.
			string returnTarget = string.Empty;

			if(theTargetObject != null)
			{
				returnTarget = theTargetObject.name;
			}
			// Hands the resolved name to the private string overload, which makes the Java call.
			requestProduct(returnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 要求讀取商品詳情
		/// </summary>
		private static void requestProduct(string pReturnTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			// Target name and both callback method names go to Java in the order the caller gave
			// them.
			Android.JAVABase.callCurrentJavaVoidMethod(REQUESTPRODUCTMETHOD, pReturnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 要求讀取擁有商品
		/// </summary>
		public static void refreshAllInventory(GameObject theTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			string returnTarget = string.Empty;
			
			if(theTarget != null)
			{
				returnTarget = theTarget.name;
			}		
			// Unlike the other paired methods, the string overload here is public, so a caller may
			// also pass an object name directly.
			refreshAllInventory(returnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		
		/// <summary>
		/// 要求讀取擁有商品
		/// </summary>
		public static void refreshAllInventory(string pReturnTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			Android.JAVABase.callCurrentJavaVoidMethod(REFRESHALLINVENTORY, pReturnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}		
		
		/// <summary>
		/// 要求創建購買內購商品的視窗
		/// </summary>
		public static bool tryToStartPurchaseFlow (string pSku, string pItemType, GameObject theTargetObject, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			string theTargetName = string.Empty;
			
			if(theTargetObject != null)
			{
				theTargetName = theTargetObject.name;
			}				
			
			// Returns whatever bool the Java side reports for starting the purchase window.
			return tryToStartPurchaseFlow(pSku, pItemType, theTargetName, pCallBackSuccessMethod, pCallBackFailedMethod);
		}		
		
		/// <summary>
		/// 要求創建購買內購商品的視窗
		/// </summary>
		private static bool tryToStartPurchaseFlow (string pSku, string pItemType, string pReturnTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{	
			// Argument order is sku, item type, target name, then the success and failure method
			// names.
			return Android.JAVABase.callCurrentJavaBoolMethod(TRYTOSTARTPURCHASEFLOWMETHOD, pSku, pItemType, pReturnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 要求消耗商品，需接onSuccess，onFail，如不知道消耗的商品為何，可先執行refreshAllInventory
		/// </summary>
		public static void tryToConsumePurchase(string pProductSkuName, GameObject theTargetObject, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			string theTargetName = string.Empty;
			
			if(theTargetObject != null)
			{
				theTargetName = theTargetObject.name;
			}	
			// Sku comes first, then the target name and the two callback method names.
			tryToConsumePurchase(pProductSkuName, theTargetName, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 要求消耗商品，需接onSuccess，onFail，如不知道消耗的商品為何，可先執行refreshAllInventory
		/// </summary>
		private static void tryToConsumePurchase(string pProductSkuName, string pReturnTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			Android.JAVABase.callCurrentJavaVoidMethod(TRYTOCONSUMEPURCHASEMETHOD, pProductSkuName, pReturnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 用來還原：遺失的儲值。某些收據應用程式報告已購買並不會擁有的項目。
		/// 例如，當處理退款等狀況。查詢的項目，沒有持有的上架拍賣。此方法會
		/// 結正當的差異，兌現無形資產，並取消已開啟的商品。
		/// </summary>
		public static void tryToRestoreVirtualPoint(GameObject theTargetObject, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			string theTargetName = string.Empty;
			
			if(theTargetObject != null)
			{
				theTargetName = theTargetObject.name;
			}				
				
			// Passes only the target and callback names; a restore takes no sku.
			tryToRestoreVirtualPoint(theTargetName, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 用來還原：遺失的儲值。某些收據應用程式報告已購買並不會擁有的項目。
		/// 例如，當處理退款等狀況。查詢的項目，沒有持有的上架拍賣。此方法會
		/// 結正當的差異，兌現無形資產，並取消已開啟的商品。
		/// </summary>
		private static void tryToRestoreVirtualPoint(string pReturnTarget, string pCallBackSuccessMethod, string pCallBackFailedMethod)
		{
			Android.JAVABase.callCurrentJavaVoidMethod(TRYTORESTOREVIRTUALPOINTMETHOD, pReturnTarget, pCallBackSuccessMethod, pCallBackFailedMethod);
		}
		
		/// <summary>
		/// 用來檢查是否持有商品
		/// </summary>
		public static bool hasProduct (string pSku)
		{
			// Sends the sku as given and returns the Java bool.
			return Android.JAVABase.callCurrentJavaBoolMethod(HASPRODUCTMETHOD, pSku);
		}
		
		/// <summary>
		/// 用來檢查是否所持的商品
		/// </summary>
		public static bool hasPurchaseWaitFor(string pSku)
		{
            // A null or empty sku answers false without calling Java.
            if (System.String.IsNullOrEmpty(pSku))
            {
                return false;
            }
            return Android.JAVABase.callCurrentJavaBoolMethod(HASPURCHASEWAITFORMETHOD, pSku);
		}
		
		/// <summary>
		/// 用來讀取商品描述
		/// </summary>
		public static string getProductDetail (string pSku)
		{
			// No empty-sku check here; the Java string is returned as is.
			return Android.JAVABase.callCurrentJavaStringMethod(GETPRODUCTDETAILMETHOD, pSku);
		}		
		
		/// <summary>
		/// 用來讀取商品資料
		/// </summary>
		public static string getProcessPurchase (string pSku)
		{

            // A null or empty sku yields String.Empty, so this method itself never returns null in
            // that case.
            if (System.String.IsNullOrEmpty(pSku))
            {
                return System.String.Empty;
            }
            return Android.JAVABase.callCurrentJavaStringMethod(GETPROCESSPURCHASEMETHOD, pSku);
        }
		
		/// <summary>
		/// 用來讀取商品驗證
		/// </summary>
		public static string getProcessPurchaseSignature (string pSku)
		{
            // Same check as getProcessPurchase, so a purchase and its signature both come back
            // empty for a missing sku.
            if (System.String.IsNullOrEmpty(pSku))
            {
                return System.String.Empty;
            }
            return Android.JAVABase.callCurrentJavaStringMethod(GETPROCESSPURCHASESIGNATUREMETHOD, pSku);
        }
		
		/// <summary>
		/// 用來讀取下個待處理的商品
		/// </summary>
		public static string getNextProcessPurchase ()
		{
			// Takes no sku; null is forwarded as the only argument.
			return Android.JAVABase.callCurrentJavaStringMethod(GETNEXTPROCESSPURCHASEMETHOD, null);
		}
		
		/// <summary>
		/// 消除目前所持有的商品
		/// </summary>
		public static void erasePurchaseWaitFor(string pSku)
		{
            // Returns without a Java call for a null or empty sku.
            if (System.String.IsNullOrEmpty(pSku))
            {
                return;
            }
            Android.JAVABase.callCurrentJavaVoidMethod(ERASEPURCHASEWAITFORMETHOD, pSku);
        }		

		public static void instanceIab ()
		{
		}
	}
}
