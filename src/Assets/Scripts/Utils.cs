/*
 * Static helpers for the game: long min and max, epoch time, a weighted random pick, lookups of
 * manager objects by scene name, prefab loading and placement under a parent, recursive extension
 * methods over Transform hierarchies, and local file storage. Every file helper builds its path
 * from GetDataPath. In the editor that path is ./LocalData; elsewhere it is the Android app files
 * directory, fetched once over JNI and cached in dataPath. The shared random and baseTime statics
 * feed the weighted pick and the clock. The lookups and prefab overloads go through
 * GameObject.Find and Resources.Load, so they work only once those objects and assets exist.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;

//
// ユーティリティ
//
public static class Utils {

	//
	// [メンバ]
	//

	/**
	 * 乱数生成する
	 */
	public static System.Random random = new System.Random();
	//
	// [メソッド]
	//

	/**
	 * long値の最小値を返す
	 */
	public static long Min( long a, long b ) {
		return ( a <= b ? a : b );
	}

	/**
	 * long値の最大値を返す
	 */
	public static long Max( long a, long b ) {
		return ( a >= b ? a : b );
	}

	// ベースとなる時間を取得する
	private static DateTime baseTime = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

	// 時間を取得する
	public static long GetCurrentTimeMilliseconds() {
		// Counts milliseconds since the Unix epoch in UTC, and the cast truncates the fraction:
		// 1.9 ms after the epoch gives 1.
		return ( long ) ( DateTime.UtcNow - baseTime ).TotalMilliseconds;
	}

	/*
	 * 重さテーブルからランダムにインデックスを取得する
	 * <p>
	 * 重さ(0 <= weight <= int.MaxValue):[] -> 確率(0.0f <= probability <= 1.0f)[]
	 * </p>
	 * @param weightTable	重さテーブル
	 * @return	ランダムなインデックス
	 *
	 */
	public static int GetRandomIndexFromWeigthTable( int[] weightTable ) {

		// 重さの総計を求める
		int weightTotal = 0;
		// The sum is an unchecked int, so weights totalling more than int.MaxValue wrap negative
		// and random.Next then throws ArgumentOutOfRangeException.
		foreach( int weight in weightTable ) {
			weightTotal += weight;
		}

		// 重さの総計からランダムな値を求める
		int r = random.Next( weightTotal );

		// ランダムな値から割り当てるインデックスを求める
		int i;
		int sum = 0;
		for( i = 0; i < weightTable.Length; i++ ) {
			sum += weightTable[ i ];
			// Returns the first index whose running sum exceeds r. For {3,0,5} the total is 8, r 0
			// to 2 gives 0 and r 3 to 7 gives 2, so a zero weight is never picked; when the loop
			// never breaks, as with an empty or all-zero table, i ends as weightTable.Length.
			if( r < sum ) break;
		}

		// インデックスを返す
		return i;
	}

	/*
	 * GameScreenコンポーネントを取得する
	 * <p>
	 * GameScreenオブジェクトをfindで取得して返す。
	 * なるべく使わないように
	 * </p>
	 * @param	getter	なし
	 * @retrun	GameScreenコンポーネント
	 */
	public static GameScreen GetGameScreen () {
		// GameObject.Find searches the scene by name on every call and returns null when no active
		// object matches, so GetComponent then throws NullReferenceException; each manager getter
		// below uses the same lookup.
		return GameObject.Find( "GameScreen" ).GetComponent<GameScreen>();
	}

	/*
	 * DataManagerを取得する
	 * <p>
	 * [関連シーン]	なし
	 * [オブジェクト]	DataManagerオブジェクト
	 * </p>
	 * @return	DataManagerインスタンス
	 */
	public static DataManager GetDataManager() {
		return GameObject.Find( "DataManager" ).GetComponent<DataManager>();
	}

	/*
	 * InputManagerを取得する
	 * <p>
	 * [関連シーン]	なし
	 * [オブジェクト]	InputManagerオブジェクト
	 * </p>
	 * @return	InputManagerインスタンス
	 */
	public static InputManager GetInputManager() {
		return GameObject.Find( "InputManager" ).GetComponent<InputManager>();
	}
	
	/// <summary>
	/// Same name-based lookup for the SceneManager object.
	/// </summary>
	public static SceneManager GetSceneManager() {
		return GameObject.Find( "SceneManager" ).GetComponent<SceneManager>();
	}

	/*
	 * SoundManagerを取得する
	 * <p>
	 * [関連シーン]	なし
	 * [オブジェクト]	SoundManagerオブジェクト
	 * </p>
	 * @return	SoundManagerインスタンス
	 */
	public static SoundManager GetSoundManager() {
		return GameObject.Find( "SoundManager" ).GetComponent<SoundManager>();
	}

	/*
	 * NetworkManagerを取得する
	 * <p>
	 * [関連シーン]	なし
	 * [オブジェクト]	NetworkManagerオブジェクト
	 * </p>
	 * @return	NetworkManagerインスタンス
	 */
	public static NetworkManager GetNetworkManager () {
		return GameObject.Find( "NetworkManager" ).GetComponent<NetworkManager>();
	}

	/**
	 * AdManagerを取得する
	 *
	 * [関連シーン]		なし
	 * [オブジェクト]	AdManagerオブジェクト
	 *
	 * @param	getter		なし
	 * @retrun	AdManager	AdManagerインスタンス
	 */
	public static AdManager GetAdManager() {
		return GameObject.Find( "AdManager" ).GetComponent<AdManager>();
	}

	/*
	 * HintManagerを取得する
	 * <p>
	 * [関連シーン]	なし
	 * [オブジェクト]	HintManagerオブジェクト
	 * </p>
	 * @return	HintManagerインスタンス
	 */
	public static HintBannerManager GetHintBannerManager() {
		return GameObject.Find( "HintBannerManager" ).GetComponent<HintBannerManager>();
	}

	/**
	 * PurchaseManagerを取得する
	 *
	 * [関連シーン]		なし
	 * [オブジェクト]	PurchaseManagerオブジェクト
	 *
	 * @param	getter		なし
	 * @retrun	PurchaseManager	PurchaseManagerインスタンス
	 */
	public static PurchaseManager GetPurchaseManager() {
		return GameObject.Find( "PurchaseManager" ).GetComponent<PurchaseManager>();
	}

	/**
	 * SNSManagerを取得する
	 *
	 * [関連シーン]		なし
	 * [オブジェクト]	SNSManagerオブジェクト
	 *
	 * @param	getter		なし
	 * @retrun	SNSManager	SNSManagerインスタンス
	 */
	public static SNSManager GetSNSManager() {
		return GameObject.Find( "SNSManager" ).GetComponent<SNSManager>();
	}

	/**
	 * ExitAdAPIManagerを取得する
	 *
	 * [関連シーン]		なし
	 * [オブジェクト]	ExitAdAPIManagerオブジェクト
	 *
	 * @param	getter		なし
	 * @retrun	ExitAdAPIManager	ExitAdAPIManagerインスタンス
	 */
	public static ExitAdAPIManager GetExitAdAPIManager() {
		return GameObject.Find( "ExitAdAPIManager" ).GetComponent<ExitAdAPIManager>();
	}

	/*
	 * Exchanger Manager取得
	 * */
	public static ExchangerManager GetExchangerManager() {
		return GameObject.Find("ExchangerManager").GetComponent<ExchangerManager>();
	}

	//
	// Prefab/Instantiate
	//
	public static UnityEngine.Object GetPrefab( string name ) {
		// Resources.Load looks under a Resources folder, so "Foo" loads Resources/Prefabs/Foo, and
		// it returns null when no asset has that name.
		return Resources.Load( "Prefabs/" + name );
	}

	public static GameObject InstantiatePrefab( string name ) {
		// The cast requires the loaded asset to be a GameObject prefab.
		return (GameObject)UnityEngine.Object.Instantiate( GetPrefab( name ) );
	}

	public static GameObject InstantiatePrefab( string name, string parent ) {
		// The string, name and prefab overloads all resolve to the Transform overload below, which
		// does the placement.
		return InstantiatePrefab( name, GameObject.Find( parent ).transform );
	}
	
	public static GameObject InstantiatePrefab( string name, Transform parent ) {
		return InstantiatePrefab( GetPrefab( name ), parent );
	}
	
	public static GameObject InstantiatePrefab( UnityEngine.Object prefab, string parent ) {
		return InstantiatePrefab( prefab, GameObject.Find( parent ).transform );
	}
	
	public static GameObject InstantiatePrefab( UnityEngine.Object prefab, Transform parent ) {
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate( prefab );
		// Assigning transform.parent keeps the world position, so position still holds the
		// prefab's own world coordinates here.
		obj.transform.parent = parent;
		// Reuses the prefab's world x and y as offsets from the parent and flattens z: a prefab at
		// (2,3,5) under an unrotated, unscaled parent at (10,0,0) ends at world (12,3,0).
		obj.transform.localPosition = new Vector3( obj.transform.position.x, obj.transform.position.y, 0 );
		return obj;
	}
	
	public static T InstantiatePrefabComponent <T> ( string name ) where T:Component {
		// GetComponent returns null when the instantiated object lacks a T component.
		return ( ( GameObject ) UnityEngine.Object.Instantiate( GetPrefab( name ) ) ).GetComponent<T>();
	}
	
	public static T InstantiatePrefabComponent <T> ( string name, string parent ) where T:Component {
		return InstantiatePrefabComponent<T>( name, GameObject.Find( parent ).transform );
	}
	
	public static T InstantiatePrefabComponent <T> ( string name, Transform parent ) where T:Component {
		return InstantiatePrefabComponent<T>( GetPrefab( name ), parent );
	}
	
	public static T InstantiatePrefabComponent <T> ( UnityEngine.Object prefab, string parent ) where T:Component {
		return InstantiatePrefabComponent<T>( prefab, GameObject.Find( parent ).transform );
	}
	
	public static T InstantiatePrefabComponent <T> ( UnityEngine.Object prefab, Transform parent ) where T:Component {
		GameObject obj = ( GameObject ) UnityEngine.Object.Instantiate( prefab );
		obj.transform.parent = parent;
		// Same placement as InstantiatePrefab: the prefab's world x and y become local offsets
		// under the parent, and z is set to 0.
		obj.transform.localPosition = new Vector3( obj.transform.position.x, obj.transform.position.y, 0 );
		return obj.GetComponent<T>();
	}
	
	//
	// オブジェクト
	//
	public static void Destroy( this UnityEngine.Object obj ) {
		// Unity's overloaded == also treats already destroyed objects as null, so those return
		// here too.
		if( obj == null ) return;
		// A Component target destroys its whole GameObject, not just that component; other Object
		// types such as assets are only logged.
		if( obj is GameObject )
			UnityEngine.Object.Destroy( obj );
		else if( obj is Component )
			UnityEngine.Object.Destroy( ( ( Component ) obj ).gameObject );
		else
			Debug.LogError ("invalid object.");
	}
	
	//
	// トランスフォーム
	//
	public static void SetRenderersEnabled( this Transform transform, bool enabled ) {
		// Recurses children first, then the node itself; nodes without a renderer are skipped, but
		// their children are still visited.
		foreach( Transform child in transform ) SetRenderersEnabled( child, enabled );
		if( transform.renderer != null ) transform.renderer.enabled = enabled;
	}

	public static void SetRenderersLayer( this Transform transform, int layer ) {
		foreach( Transform child in transform ) SetRenderersLayer( child, layer );
		// Only nodes that have a renderer change layer, so empty grouping objects keep their
		// original layer.
		if( transform.renderer != null ) transform.gameObject.layer = layer;
	}

	public static void SetCollidersEnabled( this Transform transform, bool enabled ) {
		foreach( Transform child in transform ) SetCollidersEnabled( child, enabled );
		// Same recursion pattern as for renderers, applied to each node's collider.
		if( transform.collider != null ) transform.collider.enabled = enabled;
	}

	public static void SetAlpha( this Transform transform, float alpha )
	{
		foreach( Transform child in transform ) SetAlpha( child, alpha );
		if( transform.renderer != null )
		{
			// renderer.material gives each renderer its own material copy, so fading one object
			// leaves others sharing the original untouched.
			Color c = transform.renderer.material.GetColor( "_Color" );
			// Keeps the current RGB and replaces only the alpha.
			transform.renderer.material.SetColor( "_Color", new Color( c.r, c.g, c.b, alpha ) );
		}
	}

	/*
	 * 引数で渡された対象のトランスフォームのフルパスを取得する
	 * @param	current	パスの解析対象のトランスフォーム
	 */
	public static string GetPath( this Transform current ) {
	    if ( current.parent == null ) {
	        return "/" + current.name;
	    }
	    // Builds the path from the root down, so a child Player under root World yields
	    // "/World/Player".
	    return current.parent.GetPath() + "/" + current.name;
	}

	/*
	 * ファイルとか
	 */
	
	/*
	 *　正しいディレクトリを返す
	 *@return	deivce	の　streaming / persistent dataPath
	 */
	private static string dataPath = null;
	/// <summary>
	/// In the editor the path is relative to the working directory and is created on demand; on a
	/// device it is resolved once, then served from dataPath.
	/// </summary>
	public static string GetDataPath( bool isPersistent = true ) {
		if( Application.isEditor ) {
			string path = "./LocalData";
			if( !Directory.Exists ( path ) ) {
				Directory.CreateDirectory( path );
			}
			return path;
		} else {
			if( dataPath == null ) {
				// Asks the current Unity activity for its internal files directory over JNI.
				AndroidJavaClass androidClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
				AndroidJavaObject androidObject = androidClass.GetStatic<AndroidJavaObject>( "currentActivity" );
				AndroidJavaObject filesDir = androidObject.Call<AndroidJavaObject>( "getFilesDir" );
				string absolutePath = filesDir.Call<string>( "getCanonicalPath" );
				// Disposes each JNI wrapper once its value has been read.
				filesDir.Dispose();
				androidObject.Dispose();
				androidClass.Dispose();
				
				dataPath = absolutePath;
			}
			return dataPath;
		}
	}
	
	public static bool IsExistLocalFile( string fileName, bool isPersistent = true ) {
		string path = GetDataPath( isPersistent ) + "/" + fileName;
		return File.Exists( path );
	}
	
	public static bool SaveLocalFile( string fileName, byte[] data, bool isPersistent = true ) {
		bool isOK = true;
		// File.Create truncates any existing file; exceptions from File.Create itself fall outside
		// the try and reach the caller.
		using( FileStream stream = File.Create( GetDataPath( isPersistent ) + "/" + fileName ) ) {
			try {
				stream.Write( data, 0, data.Length );
			} catch( Exception e ) {
				Debug.LogError( e );
				isOK = false;
				// 長さチェックされちゃう
				FileInfo f = new FileInfo( GetDataPath( isPersistent ) + "/" + fileName );
				// Removes the partly written file after a failed write, so a truncated copy is not
				// left behind.
				if( f.Exists ) f.Delete();
			}
		}
		return isOK;
	}
	
	public static void DeleteLocalFile( string fileName, bool isPersistent = true ) {
		string path = GetDataPath( isPersistent ) + "/" + fileName;
		// File.Delete does not throw when the file is absent.
		File.Delete( path );
	}
	
	public static byte[] LoadLocalFile( string fileName ) {
		byte[] data = null;
		// Always reads from the default data path; a missing file throws from OpenRead, outside
		// the try, to the caller.
		using( FileStream stream = File.OpenRead( GetDataPath() + "/" + fileName ) ) {
			try {
				data = new byte[ stream.Length ];
				stream.Read( data, 0, data.Length );
			} catch( Exception e ) {
				Debug.LogError( e );
			}
		}
		return data;
	}

	public static string CalcMD5( byte[] data ) {
		// Returns the MD5 digest as 32 lowercase hex characters.
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] change = md5.ComputeHash( data );
		md5.Clear();
		StringBuilder builder = new StringBuilder();
		foreach( byte b in change ) {
			// "x2" pads each byte to two digits, so byte 10 becomes "0a".
			builder.Append( b.ToString( "x2" ) );
		}
		return builder.ToString();
	}

	/**
	 * 画像をロードする
	 *
	 * [関連シーン]		なし
	 *
	 * @param	getter		なし
	 * @param	fileName	ローカルファイル名
	 * @retrun	アセット
	 */
	public static Texture2D CreateTextureFromImgFile( string fileName ) {
		var asset = AssetBundle.CreateFromFile( GetDataPath() + "/" + fileName );
		// Loads the asset named after the file minus its last four characters, so "icon.img" loads
		// "icon"; a name shorter than four characters throws.
		Texture2D tex = (Texture2D)asset.Load( fileName.Remove( fileName.Length - ".img".Length ) );
		// Unload(false) frees the bundle but keeps the loaded texture alive for the caller.
		asset.Unload( false );
		return tex;
	}

	/*
	 * 外部ブラウザを開く
	 */
	public static void OpenURL( string url ) {
		// エディタ上では動かさない
		if( !Application.isEditor ) {
			// Does nothing in the editor.
			AndroidJavaClass androidClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject androidObject = androidClass.GetStatic<AndroidJavaObject>( "currentActivity" );
			// Calls a Java method named openBrowser on the current activity through JNI, passing
			// the URL as its only argument.
			androidObject.Call( "openBrowser", new System.Object[] { url } );
			
			// メモリ直下対策
			androidObject.Dispose();
			androidClass.Dispose();		
		}
	}
}
