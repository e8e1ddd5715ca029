using UnityEngine;
using System;

namespace ObleFen.Common.PURCHASE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class PurchasePostKey {

    /// <summary>
    /// 購入クライアントのフィールド
    /// </summary>
    public const string PURCHASE_CLIENT = "clienttype";

    /// <summary>
    /// 購入データのフィールド
    /// </summary>
    public const string PURCHASE_JSON = "encodejson";

    /// <summary>
    /// Google Play sku json のフィールド
    /// </summary>
    public const string PURCHASE_SKUJSON = "encodeskujson";

    /// <summary>
    /// Google Play signature のフィールド
    /// </summary>
    public const string PURCHASE_SIGNATURE = "encodesignature";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class PurchasePostDomain {

    /// <summary>
    /// とGooglePay購入結果をチェックするURLフォーマット
    /// </summary>
    private const string PURCHASE_REQUEST_FORMAT = "itemiabpurchase_{0}.php";

    /// <summary>
    /// 購入記録獲得URLフォーマット
    /// </summary>
    private const string PURCHASEDLOG_REQUEST_FORMAT = "itemiabpurchaselog_{0}.php";

    /// <summary>
    /// 購入内容獲得URLフォーマット
    /// </summary>
    private const string PURCHASEDATAS_REQUEST_FORMAT = "itemiabpurchaseget_{0}.php";

    /// <summary>
    /// 購入請求URL
    /// </summary>
    public static string PURCHASE_REQUEST {
      // The endpoint name depends on the platform the app is running on.
      get {
        // Inserts the RuntimePlatform enum name, so on Android this gives
        // "itemiabpurchase_Android.php". In the editor it gives a different name, such as
        // "itemiabpurchase_WindowsEditor.php".
        return string.Format(PURCHASE_REQUEST_FORMAT, Enum.GetName(typeof(RuntimePlatform), Application.platform));

      }
    }

    /// <summary>
    /// 購入した履歴を求めるURL
    /// </summary>
    public static string PURCHASEDLOG_REQUEST {
      // Unlike the other two formats, this one does not read Application.platform.
      get {

        // Always gives "itemiabpurchaselog_Android.php", whatever platform is running.
        return string.Format(PURCHASEDLOG_REQUEST_FORMAT, "Android");
      }
    }

    /// <summary>
    /// ホワイトボックスの獲得アイテムを求めるURL
    /// </summary>
    public static string PURCHASEDITEMLOG_REQUEST = "itemiabpurchaseitemlog.php";

    /// <summary>
    /// 購入記録が残っていないか調べるURL
    /// </summary>
    public static string PURCHASEDATAS_REQUEST {
      // Platform-dependent, in the same way as PURCHASE_REQUEST.
      get {

        // On Android this gives "itemiabpurchaseget_Android.php".
        return string.Format(PURCHASEDATAS_REQUEST_FORMAT, Enum.GetName(typeof(RuntimePlatform), Application.platform));

      }
    }
  }
}
