using NCMB;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ニフクラのリクエストを処理するクラス
/// </summary>
public class NCMBRequestManager : SingletonMonoBehaviour<NCMBRequestManager>
{
	/// <summary>
	/// バックアップ用クラス
	/// </summary>
	private static readonly string NCMB_STORE_CLASS = "SaveData";
	private static readonly string NCMB_STORE_KEY_PLAY_DATA = "playData";
	private static readonly string NCMB_STORE_KEY_PASS = "pass";
	// 引継ぎコードとは別に乱数で作り, コードと一緒に保存して照合するパス
	private static readonly string NCMB_STORE_KEY_VERIFY = "verify";
	private static readonly string NCMB_STORE_KEY_DOWNLOADFLAG = "downloadFlag";

	/// <summary>
	/// Backup codes are always exactly this many digits, leading zeros included.
	/// </summary>
	private static readonly int PassLength = 6;

	/// <summary>
	/// 文字列作成
	/// </summary>
	/// <returns></returns>
	private string CreatePass()
	{
		// Four random bytes make one UInt32 for the code below.
		var bytes = new byte[4];
		using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
		{
			rng.GetBytes(bytes);
		}
		// range is 10^6 = 1000000, so the remainder falls in 0..999999; for example 42 is padded
		// to "000042".
		var range = (uint)Mathf.Pow(10, PassLength);
		return (System.BitConverter.ToUInt32(bytes, 0) % range).ToString().PadLeft(PassLength, '0');
	}

	/// <summary>
	/// データのアップロード
	/// </summary>
	/// <param name="value"></param>
	/// <param name="callback"></param>
	public void NCMBDataUpload(string value, UnityAction<NCMBRequestResult, string, string, string> callback)
	{
		// パス作成
		string pass = CreatePass();
		string verify = CreatePass();
		NCMBObject saveData = new NCMBObject(NCMB_STORE_CLASS);
		saveData.Add(NCMB_STORE_KEY_PLAY_DATA, value);
		saveData.Add(NCMB_STORE_KEY_PASS, pass);
		saveData.Add(NCMB_STORE_KEY_VERIFY, verify);
		// A flag of 0 marks the record as not yet restored; the download query only matches 0, and
		// NCMBDataComplete raises it.
		saveData.Add(NCMB_STORE_KEY_DOWNLOADFLAG, 0);

		saveData.SaveAsync((NCMBException error) =>
		{
			if (error != null)
			{
				// エラー
				callback(NCMBRequestResult.Unknown, string.Empty, string.Empty, string.Empty);
			}
			else
			{
				// The caller gets the ObjectId to overwrite this record later, and the code and its
				// pass to show the player.
				callback(NCMBRequestResult.Success, saveData.ObjectId, pass, verify);
			}
		});
	}

	/// <summary>
	/// データを上書きしてアップロード
	/// </summary>
	/// <param name="objectId"></param>
	/// <param name="value"></param>
	/// <param name="callback"></param>
	public void NCMBDataOverwrite(string objectId, string value, UnityAction<NCMBRequestResult, string, string> callback)
	{
		// パス作成
		string pass = CreatePass();
		string verify = CreatePass();
		NCMBObject updateData = new NCMBObject(NCMB_STORE_CLASS);
		// With ObjectId set, the save goes to that existing record; a new code and a flag reset to
		// 0 make it restorable again.
		updateData.ObjectId = objectId;
		updateData.Add(NCMB_STORE_KEY_PLAY_DATA, value);
		updateData.Add(NCMB_STORE_KEY_PASS, pass);
		updateData.Add(NCMB_STORE_KEY_VERIFY, verify);
		updateData.Add(NCMB_STORE_KEY_DOWNLOADFLAG, 0);

		updateData.SaveAsync((NCMBException error) =>
		{
			if (error != null)
			{
				// エラー
				callback(NCMBRequestResult.Unknown, string.Empty, string.Empty);
			}
			else
			{
				callback(NCMBRequestResult.Success, pass, verify);
			}
		});
	}

	/// <summary>
	/// データのダウンロード
	/// </summary>
	/// <param name="pass"></param>
	/// <param name="verify">コードと一緒に保存したパス</param>
	/// <param name="filterMinutes">何分前のものまで検索に含めるか？</param>
	/// <param name="callback"></param>
	public void NCMBDataDownload(string pass, string verify, int filterMinutes, UnityAction<NCMBRequestResult, string, string> callback)
	{
		var query = new NCMBQuery<NCMBObject>(NCMB_STORE_CLASS);
		// Only records with this code and its pass that have not been restored yet are fetched.
		query.WhereEqualTo(NCMB_STORE_KEY_PASS, pass);
		query.WhereEqualTo(NCMB_STORE_KEY_VERIFY, verify);
		query.WhereEqualTo(NCMB_STORE_KEY_DOWNLOADFLAG, 0);
		query.FindAsync((List<NCMBObject> objList, NCMBException error) =>
		{
			if (error != null)
			{
				// エラー
				callback(NCMBRequestResult.Unknown, string.Empty, string.Empty);
				return;
			}

			// 時間によるフィルタリング
			var deadline = System.DateTime.UtcNow.AddMinutes(-filterMinutes);
			// The time filter runs on the client after the query; records with no UpdateDate are
			// dropped. With filterMinutes 30, only records updated in the last 30 minutes remain.
			objList = objList.FindAll(obj => obj.UpdateDate != null && obj.UpdateDate >= deadline);

			if (objList.Count == 0)
			{
				// データがない
				callback(NCMBRequestResult.NoData, string.Empty, string.Empty);
				return;
			}
			else
			{
				// Two or more matches make the code ambiguous, so no data is returned.
				if (objList.Count >= 2)
				{
					// データが２つ以上
					callback(NCMBRequestResult.ToManyData, string.Empty, string.Empty);
					return;
				}
				else
				{
					// データがある
					var saveData = objList[0];
					// The ObjectId is passed back so the caller can report completion with
					// NCMBDataComplete.
					callback(NCMBRequestResult.Success, saveData[NCMB_STORE_KEY_PLAY_DATA].ToString(), saveData.ObjectId);
				}
			}
		});
	}

	/// <summary>
	/// データのダウンロード完了をサーバーに知らせる
	/// </summary>
	/// <param name="objectId"></param>
	/// <param name="callback"></param>
	public void NCMBDataComplete(string objectId, UnityAction<NCMBRequestResult> callback)
	{
		NCMBObject updateData = new NCMBObject(NCMB_STORE_CLASS);
		updateData.ObjectId = objectId;
		// Raising the flag above 0 means this code no longer matches in NCMBDataDownload.
		updateData.Increment(NCMB_STORE_KEY_DOWNLOADFLAG);
		updateData.SaveAsync((NCMBException error) =>
		{
			if (error != null)
			{
				// エラー
				callback(NCMBRequestResult.Unknown);
			}
			else
			{
				callback(NCMBRequestResult.Success);
			}
		});
	}

	/// <summary>
	/// ファイルのダウンロード
	/// </summary>
	/// <param name="filename"></param>
	/// <param name="callback"></param>
	public void NCMBFileDownload(string filename, UnityAction<bool, byte[]> callback)
	{
		var file = new NCMBFile(filename);
		// On any error the callback gets false and null data.
		file.FetchAsync((byte[] fileData, NCMBException error) =>
		{
			if (error != null)
			{
				// エラー
				callback(false, null);
			}
			else
			{
				callback(true, fileData);
			}
		});
	}
}
