/*
 * Runs the startup scene as a state machine. It builds a list of resource image files, checks any
 * local copies against the MD5 values from dataManager, and deletes and re-downloads copies that
 * don't match. It then downloads files that are missing, one at a time, through networkManager,
 * with this class as the network client. Each successful download pass loops back to the MD5
 * check, so new files are verified too. A failed connection shows a retry dialog, and a failed
 * save shows a storage dialog that quits the app. After that the scene makes sure a user ID
 * exists, sends KPI, sets up ads and purchasing, and switches to TitleScene.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

public class InitScene : AbstractScene, INetworkClient {
	/// <summary>
	/// Proc handles each state, and every transition goes through SetNextState. The order of the
	/// names is only for reading.
	/// </summary>
	private enum State {
		INIT,
		CHECK_MD5,
		CHECK_DOWNLOAD_RESOURCE,
		DOWNLOAD_RESOURCE_INIT,
		DOWNLOAD_RESOURCE,
		DOWNLOAD_RESOURCE_FINAL,
		DOWNLOAD_RETRY_CONFIRM_2_INIT,
		DOWNLOAD_RETRY_CONFIRM_2,
		DOWNLOAD_RETRY_CONFIRM_2_FINISH,
		FULL_STORAGE_MESSAGE_INIT,
		FULL_STORAGE_MESSAGE,
		SEND_KPI,
		MAIN,
		REQUEST_NEW_USER_ID_INIT,
		REQUEST_NEW_USER_ID,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}

	/// <summary>
	/// The values are passed to SystemDialog.SetButton as button ids and cast back in
	/// ButtonEventHandler, so NO, YES and CLOSE must stay in step with those calls.
	/// </summary>
	private enum Button {
		NONE,
		CLOSE,
		NO,
		YES,
	}

	/// <summary>
	/// Base names only: Init adds ".img" to each one before adding it to the download list.
	/// </summary>
	static public string[] SERVER_SPRITE_TABLE = { 
		"bg_title",
		"bg_bookshelf_00",
		"bg_labo_00",
		"bg_labo_01",
	};

	/// <summary>
	/// The decompress flag decides whether SaveLocalFile gets true as its third argument and
	/// whether the Android decompress call runs after a download.
	/// </summary>
	private struct DownloadFileInfo {
		public string fileName;
		public bool decompress;
		
		public DownloadFileInfo(string fileName, bool decompress) {
			this.fileName = fileName;
			this.decompress = decompress;
		}
	}

	private GameData gameData;
	private SystemDialog systemDialog;
	private Button touched = Button.NONE;
	private AbstractScene nextScene;
	/// <summary>
	/// The head of the queue is the file being transferred. It is removed only once its transfer
	/// ends in NONE, so after a retry the same file is peeked and sent again.
	/// </summary>
	private Queue<DownloadFileInfo> downloadFileQueue;
	private DownloadFileInfo currentDownloadFile;
	/// <summary>
	/// Used to compute gauge percentages. After a retry it is reset to the number of files left, so
	/// the gauge starts again over only the remaining files.
	/// </summary>
	private int totalDownloadNum;
	private bool isFullStorage;
	/// <summary>
	/// Files found corrupt by CHECK_MD5 are requested with command 102011. Files found missing by
	/// CHECK_DOWNLOAD_RESOURCE use 102010. The flag keeps its value across retries.
	/// </summary>
	private bool isErrorDownload = false;
	private List<string> downloadFileList;

	/// <summary>
	/// Both download commands send only the name of the file at the head of the queue. Any other
	/// command writes nothing.
	/// </summary>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout) {
		switch (requestCommand) {
			// （リソース差分ダウンロード時に送信）
			case 102010:
			// （ダウンロードリトライ時に送信）
			case 102011:
				dout.WriteUTF8(currentDownloadFile.fileName, true);
				break;
		}
	}
	
	/// <summary>
	/// Returns true when a download is saved or a user ID is read. A failed save sets isFullStorage
	/// and returns false, and DOWNLOAD_RESOURCE checks that flag when the connection does not end
	/// in NONE.
	/// </summary>
	bool INetworkClient.Read(int responseTag, DataInputStream din) {
		switch (responseTag) {
			// リソースファイルの送信（差分）
			case 202010:
			// リソースファイルの送信（リトライ）
			case 202011:
				int size = din.ReadInt(true);
				byte[] data = din.ReadBytes(size, false);

				// SDカードにファイルを保存し、正しく読み込めるか確認
				if (Utils.SaveLocalFile(currentDownloadFile.fileName,
										data,
										!currentDownloadFile.decompress)) {
					return true;
				} else {
					isFullStorage = true;
				}					
				break;
			// 引き継ぎIDの発行
			case 205010:
				string userId = din.ReadUTF8(true);
				gameData.userId = userId;
				return true;
		}

		return false;
	}

	/// <summary>
	/// Fills downloadFileList once, in a fixed order: ad images, then cage, floor and tree images
	/// named with two-digit ids (for example id 3 gives "cage_03.img"), then the server sprites.
	/// </summary>
	protected override void Init() {
		debugStep = 10000;
		
		gameData = dataManager.gameData;
		
		networkManager.SetClient(this);
		
		// ダウンロード管理リストを作る
		downloadFileQueue = new Queue<DownloadFileInfo>();
		downloadFileList = new List<string>();

		// 広告内の画像一覧作成
		string[] adNames = adManager.GetExitAdNames();
		foreach (string adName in adNames) {
			downloadFileList.Add(adName);
		}

		// 牢画像一覧作成
		foreach (int id in CageBg.CAGE_IMAGE_ID_TABLE) {
			string fileName = string.Format("cage_{0:D2}.img", id);
			downloadFileList.Add(fileName);
		}
		
		foreach (int id in FloorTreeBg.FLOOR_IMAGE_ID_TABLE) {
			string fileName = string.Format("floor_{0:D2}.img", id);
			downloadFileList.Add(fileName);
		}
		
		foreach (int id in FloorTreeBg.TREE_IMAGE_ID_TABLE) {
			string fileName = string.Format("tree_{0:D2}.img", id);
			downloadFileList.Add(fileName);
		}

		foreach (string fileName in SERVER_SPRITE_TABLE) {
			downloadFileList.Add(fileName + ".img");
		}

		touched = Button.NONE;
		SetNextState(State.INIT);

		debugStep++;

		// In the editor only, loads one prefab and one script asset and then throws them away.
		if (Application.isEditor) {
			// 公開時には必要ないけど、開発中に公開データを作り忘れないように。
			BoneAnimation boneAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Oyajis2/Oyaji_" + 1);
			Utils.Destroy(boneAnimation.gameObject);

			TextAsset script = (TextAsset)Resources.Load("DiaryEvents2/Diary_2/Script");
			string scriptText = script.text;
		}
	}
	
	/// <summary>
	/// Detaching the client stops later network callbacks from reaching this scene after it is
	/// gone.
	/// </summary>
	protected override void Dispose() {
		Utils.Destroy(systemDialog);
		networkManager.SetClient(null);
	}
	
	/// <summary>
	/// Only the ENDED event records a button. PostProc clears the value again after the base
	/// processing.
	/// </summary>
	private void ButtonEventHandler(ButtonObject buttonObject,
									ButtonObject.TouchEvent touchEvent) {
		switch (touchEvent) {
			case ButtonObject.TouchEvent.ENDED:
				touched = (Button)buttonObject.id;
				break;
		}
	}
	
	protected override void Proc(System.Enum state) {
		debugState = ((State)state).ToString();
		switch ((State)state) {
			case State.INIT:
				SetNextState(State.CHECK_MD5);
				break;
				
			// Checks only files that already exist locally. A missing file is skipped here and
			// queued in CHECK_DOWNLOAD_RESOURCE.
			case State.CHECK_MD5:
				foreach (string fileName in downloadFileList) {
					if (Utils.IsExistLocalFile(fileName, true)) {
						// 配置ファイルから計算したMD5ハッシュ値を取得
						byte[] data = Utils.LoadLocalFile(fileName);
						string hash = Utils.CalcMD5(data);
						// 配置ファイルから取得したハッシュ値を取得
						if (!dataManager.GetMD5Info(fileName).md5.Equals(hash)) {
							// 壊れているファイルは削除
							System.IO.FileInfo file = new System.IO.FileInfo(Utils.GetDataPath(true) + "/" + fileName);
							if (file.Exists) {
								file.Delete();
							}
							downloadFileQueue.Enqueue(new DownloadFileInfo(fileName, false));
						}
					}
				}

				// 通信アニメを表示する
				if (downloadFileQueue.Count > 0) {
					networkManager.StartNetworkAnime();
					networkManager.CreateDownloadGage();
					totalDownloadNum = downloadFileQueue.Count;
					// Marks this batch as re-downloads of corrupt files, so DOWNLOAD_RESOURCE_INIT
					// sends 102011.
					isErrorDownload = true;
					SetNextState(State.DOWNLOAD_RESOURCE_INIT);
				} else {
					SetNextState(State.CHECK_DOWNLOAD_RESOURCE);
				}
				break;

			// Reached only when every existing file matched its MD5, so the queue is empty at this
			// point and collects only missing files.
			case State.CHECK_DOWNLOAD_RESOURCE:
				foreach (string fileName in downloadFileList) {
					if (!Utils.IsExistLocalFile(fileName, true)) {
						downloadFileQueue.Enqueue(new DownloadFileInfo(fileName, false));
					}
				}
				
				// 通信アニメを表示する
				if (downloadFileQueue.Count > 0) {
					networkManager.StartNetworkAnime();
					networkManager.CreateDownloadGage();
					totalDownloadNum = downloadFileQueue.Count;
					isErrorDownload = false;
					SetNextState(State.DOWNLOAD_RESOURCE_INIT);
				} else {
					SetNextState(State.SEND_KPI);
				}
				break;

			case State.DOWNLOAD_RESOURCE_INIT:
				// 先頭から取得
				currentDownloadFile = downloadFileQueue.Peek();

				if (isErrorDownload) {
					networkManager.ConnectStart(102011);
				} else {
					networkManager.ConnectStart(102010);
				}

				SetNextState(State.DOWNLOAD_RESOURCE);
				break;

			case State.DOWNLOAD_RESOURCE:
				// Stays in this state for as long as the transfer is running.
				if (networkManager.state == NetworkManager.State.CONNECTING) {
					break;
				}

				switch (networkManager.state) {
					// NONE counts as success. The gauge is updated before Dequeue. For example,
					// with 4 files the first success gives (4-4+1)*100/4 = 25 and the second gives
					// (4-3+1)*100/4 = 50.
					case NetworkManager.State.NONE:
						bool decompressSuccess = true;
						if (Application.isEditor == false
							&& currentDownloadFile.decompress) {
							// 解凍処理
							AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
							AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
							decompressSuccess = activity.Call<bool>("decompress", Utils.GetDataPath(true) + "/" + currentDownloadFile.fileName);
							activity.Dispose();
							unityPlayer.Dispose();
							
							// ZIPファイルは削除
							System.IO.FileInfo file = new System.IO.FileInfo(Utils.GetDataPath(false) + "/" + currentDownloadFile.fileName);
							if (file.Exists) {
								file.Delete();
							}
						}
						
						// ダウンロード数更新
						networkManager.SetDownloadGage((totalDownloadNum - downloadFileQueue.Count + 1) * 100 / totalDownloadNum);

						// 先頭削除
						downloadFileQueue.Dequeue();
						
						if (!decompressSuccess) {
							// ファイルが正しく取得できていない
							string fileName = currentDownloadFile.fileName.Remove(currentDownloadFile.fileName.Length - ".bin".Length);
							System.IO.FileInfo file = new System.IO.FileInfo(Utils.GetDataPath(false) + "/" + fileName);
							if (file.Exists) {
								// ファイルが正しく取得できていない
								file.Delete();
							}

							SetNextState(State.FULL_STORAGE_MESSAGE_INIT);
						} else if (downloadFileQueue.Count > 0) {
							// （ダウンロード処理へ）
							SetNextState(State.DOWNLOAD_RESOURCE_INIT);
						} else {
							// ダウンロード終了後、リビルド処理へ
							SetNextState(State.DOWNLOAD_RESOURCE_FINAL);
						}
						break;

					default:
						// Any state other than NONE or CONNECTING lands here. isFullStorage is set
						// only by a failed save in Read.
						if (isFullStorage) {
							// ストレージの空き容量不足
							SetNextState(State.FULL_STORAGE_MESSAGE_INIT);
						} else {
							// 接続失敗
							// リトライ確認フローへ
							SetNextState(State.DOWNLOAD_RETRY_CONFIRM_2_INIT);
						}
						break;
				}
				break;

			case State.DOWNLOAD_RESOURCE_FINAL:
				// Going back to CHECK_MD5 re-verifies the files just downloaded. Any file whose
				// hash still does not match is queued and fetched again.
				downloadFileQueue.Clear();
				networkManager.FinishNetworkAnime();
				networkManager.DestroyDownloadGage();
				SetNextState(State.CHECK_MD5);
				break;
			
			// The download animation and gauge are removed before the dialog opens.
			// DOWNLOAD_RETRY_CONFIRM_2_FINISH creates them again.
			case State.DOWNLOAD_RETRY_CONFIRM_2_INIT:
				soundManager.PlaySeVo(SeVoId.SE_NG);

				// ローディングアニメ削除
				networkManager.FinishNetworkAnime();
				networkManager.DestroyDownloadGage();
				
				// システムダイアログ生成
				systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog",
																			  "Layers/Layer9");
				systemDialog.SetContents(StringConst.NETWORK_RETRY_MESSAGE);
				systemDialog.SetButton("SystemButtons/NoButton",
									   "SystemButtons/YesButton",
									   (int)Button.NO, (int)Button.YES,
									   new ButtonObject.EventHandler(ButtonEventHandler));
				
				systemDialog.Open();
				EnqueueWait(systemDialog);
				
				SetNextState(State.DOWNLOAD_RETRY_CONFIRM_2);
				break;
				
			// Waits until YES or NO is pressed. NO quits the app, and YES closes the dialog and
			// resumes the download.
			case State.DOWNLOAD_RETRY_CONFIRM_2:
				switch (touched) {
					case Button.YES:
						soundManager.PlaySeVo(SeVoId.SE_OK);
						systemDialog.Close();
						EnqueueWait(systemDialog);
						
						SetNextState(State.DOWNLOAD_RETRY_CONFIRM_2_FINISH);
						break;
					
					case Button.NO:
						Application.Quit();
						break;
				}
				break;
				
			case State.DOWNLOAD_RETRY_CONFIRM_2_FINISH:
				Utils.Destroy(systemDialog);
				
				// 通信アニメを表示する
				networkManager.StartNetworkAnime();
				networkManager.CreateDownloadGage();
				// The queue still holds the failed file at its head, so the retry continues from
				// that file.
				totalDownloadNum = downloadFileQueue.Count;
				
				SetNextState(State.DOWNLOAD_RESOURCE_INIT);
				break;

			case State.FULL_STORAGE_MESSAGE_INIT:
				soundManager.PlaySeVo(SeVoId.SE_NG);

				// ローディングアニメ削除
				networkManager.FinishNetworkAnime();
				networkManager.DestroyDownloadGage();
				// 未配信は削除
				downloadFileQueue.Clear();
				
				// The dialog's only button is CLOSE, so this path ends when the app quits.
				systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog",
																			  "Layers/Layer4");
				systemDialog.SetContents(StringConst.FULL_STORAGE_MESSAGE);
				systemDialog.SetButton(null,
									   "SystemButtons/CloseButton",
									   (int)Button.NONE, (int)Button.CLOSE,
									   new ButtonObject.EventHandler(ButtonEventHandler));
				systemDialog.Open();
				EnqueueWait(systemDialog);
				
				SetNextState(State.FULL_STORAGE_MESSAGE);
				break;
				
			case State.FULL_STORAGE_MESSAGE:
				switch (touched) {
					case Button.CLOSE:
						Application.Quit();
						break;
				}
				break;
				
			case State.SEND_KPI:
				// 引き継ぎIDが空ならIDを発行する
				if (gameData.userId.Equals(string.Empty)) {
					SetNextState(State.REQUEST_NEW_USER_ID_INIT);
					break;
				}

				// Reached only when the user ID is not empty.
				networkManager.SendKPI();
				SetNextState(State.MAIN);
				break;
				
			case State.REQUEST_NEW_USER_ID_INIT:
				networkManager.StartNetworkAnime();
				networkManager.ConnectStart(105010);
				SetNextState(State.REQUEST_NEW_USER_ID);
				break;

			case State.REQUEST_NEW_USER_ID:
				// If the request succeeds, the ID read in Read is saved and the scene goes back to
				// SEND_KPI. If it fails, KPI is skipped and the scene goes straight to MAIN.
				if (networkManager.state == NetworkManager.State.CONNECTING) {
					break;
				}
				
				networkManager.FinishNetworkAnime();
				if (networkManager.state == NetworkManager.State.NONE) {
					gameData.Save();
					// IDの発行に成功したら、KPIを送る
					SetNextState(State.SEND_KPI);
				} else {
					// IDの発行に失敗したら、そのままタイトルにいく
					SetNextState(State.MAIN);
				}
				break;
			
			// Ads and purchasing are set up only after every resource check has passed, just
			// before the title scene is created.
			case State.MAIN:
				adManager.Init();
				adManager.setBannerAdVisivliry(true);
				adManager.setTopIconAdVisivliry(true);
				Utils.GetPurchaseManager().SetUp();

				nextScene = new TitleScene();
				// シーン切り替え
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
				
			// Waits one extra state before sceneManager.ChangeScene is called in CHANGE_SCENE.
			case State.CHANGE_SCENE_INIT:
				SetNextState(State.CHANGE_SCENE);
				break;

			case State.CHANGE_SCENE:
				// シーンを切り替える
				sceneManager.ChangeScene(nextScene);
				break;
		}
	}

	/// <summary>
	/// Clearing touched here means a button press is handled only during the pass in which it was
	/// recorded.
	/// </summary>
	protected override void PostProc() {
		base.PostProc();
		touched = Button.NONE;
	}
}
