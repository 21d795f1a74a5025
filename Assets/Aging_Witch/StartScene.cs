/*
 * Startup scene that shows asset download progress from DownloadAsset, asks before downloading new
 * content and shows failures in a dialog. Once the download reports finished, it pushes
 * firstScene. The dialog is created on first use and stays alive. OnDestroy detaches the static
 * handlers.
 */
using UnityEngine;
using System.Collections;

public class StartScene : MonoBehaviour {

	public string firstScene;
	public BarIndicator loadingBar;
	
	private DownloadAsset downloadAsset;
	
	
	private Dialog _dialog;
	
	private Dialog dialog{
		get{
			if(_dialog==null){
				_dialog=Dialog.create();
				_dialog.disableOnStart=false;
			}
			return _dialog;
		}
	}
	 
	private void Start(){
		DownloadAsset.onRequestDownload += onRequestDownload;
		DownloadAsset.onFail += onFail;
		downloadAsset = DownloadAsset.sharedInstance;
		loadingBar.setIndex(0);
	}
	
	bool isStarted = false;
	private void Update(){
		if(!isStarted){
			if(!downloadAsset.isFinished){
				// Skipping a zero maximum avoids dividing by zero before the download size is
				// known.
				if(downloadAsset.loadingIndexMax!=0){
					loadingBar.setIndex(downloadAsset.loadingIndex/downloadAsset.loadingIndexMax);
				}
			}else{
				// isStarted makes the scene load start only once, even though isFinished stays
				// true on later frames.
				isStarted = true;
				StartCoroutine(delayLoadFirstScene());	
			}
		}
	} 
	
	protected void OnDestroy(){
		DownloadAsset.onRequestDownload -= onRequestDownload;
		DownloadAsset.onFail -= onFail;
	}
	
	/// <summary>
	/// The dialog offers a single button. Its handler detaches itself, so one tap starts one
	/// download.
	/// </summary>
	private void onRequestDownload(int dlCount, float sizeCount){
		dialog.showDialog("Content Update", "Download " + dlCount + " file(s) with " + sizeCount + " MB");
		dialog.hideNoButton();
		dialog.onDialogButtonTapped += onDownloadDialogButtonTapped;
	}
	
	private void onDownloadDialogButtonTapped(Dialog sender, int index){
		dialog.onDialogButtonTapped -= onDownloadDialogButtonTapped;
		DownloadAsset.sharedInstance.startDownloadBundle();
	}
	
	/// <summary>
	/// Error codes 0 to 2 map to fixed messages, and any other code reads "Unknown error.".
	/// </summary>
	private void onFail(int errorCode){
		string errMessage;
		switch (errorCode) {
		case 0:
			errMessage = "Network required to check for update.";
			break;
		case 1:
			errMessage = "Network required to download update.";
			break;
		case 2:
			errMessage = "Fail to update. Please try again later.";
			break;
		default:
			errMessage = "Unknown error.";
			break;
		}
		dialog.showDialog("Error", errMessage);
		dialog.onDialogButtonTapped += onErrorDialogButtonTapped;
	}

	/// <summary>
	/// Only detaches itself and starts nothing else.
	/// </summary>
	private void onErrorDialogButtonTapped(Dialog sender, int index){
		dialog.onDialogButtonTapped -= onErrorDialogButtonTapped;
	}


	/// <summary>
	/// Waits for one fixed update before pushing the scene.
	/// </summary>
	private IEnumerator delayLoadFirstScene(){
		yield return new WaitForFixedUpdate();
		NavigationController.sharedInstance.pushScene(firstScene);
	}
}
