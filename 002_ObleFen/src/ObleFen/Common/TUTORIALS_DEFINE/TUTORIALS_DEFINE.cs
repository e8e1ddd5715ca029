namespace ObleFen.Common.TUTORIALS_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class TutorialsPostKey {

	/// <summary>
	/// 会話チュートリアルステップ
	/// </summary>
	public const string TUTORIALSSETPARAMS = "tutorialSteps";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class TutorialsPostDomain {

    /// <summary>
    /// Sends the lieutenant talk tutorial steps under the key "tutorialSteps", despite this
    /// constant's name.
    /// </summary>
    public const string TUTORIALSRESOURCEINCSERVICE = "lieutenantTalk_.php";

  }
}
