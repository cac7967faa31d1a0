/*
 * Fills one list cell with a model's thumbnail, counts and names, and starts that model's download
 * when tapped. DownLoadingInfo first looks for a cached PNG under SavePath named by the item's
 * hash and downloads and caches one otherwise. The item is stored only after the cell is filled,
 * and OnclickItem uses that stored item, so a tap before loading ends reports a server resource
 * error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ItemLoader:MonoBehaviour {

	[SerializeField]
	private Image _image;
	[SerializeField]
	private Text _likeCount;
	[SerializeField]
	private Text _viewCount;
	[SerializeField]
	private Text _userName;
	[SerializeField]
	private Text _modelName;
	public int _index;
    /// <summary>
    /// Directory prefix joined directly to file names, so it needs a trailing separator.
    /// </summary>
    private string _savePath;
    private Item _currentItem;
    private string _thumbailName;

	public void OnclickItem (){
		if(ToolSingleManager.GetNetWorkState()){

			if(_currentItem!=null){
				// Derives the extraction code from the item's download URL, records the list
				// scroll position for later return, then starts the download.
				GloabalDataManager.dealOrginalUrl = ToolSingleManager.SplitStrValue("http://models.example/AR/", "/",_currentItem.u3d_downLoad_url);
				GloabalDataManager._modeShowType = MelroliaEmnu.ModelShowType.DirectDisplay;
				// 地址赋值，提取码
				Debug.LogFormat("***************** 提取码为 {0}",GloabalDataManager.dealOrginalUrl);
				//  存储当前的位置
				GarlaLia.HomeView.Instance.RecordScrollViewValue(GloabalDataManager.valroviaModelType);
				DownLoadManager.Instance.DownLoad4Dweb ();
			}else{
				ToolSingleManager.ServerResourceError();
			}
		}
	}


	public void stopDown (){

		StopAllCoroutines();

	}

	public IEnumerator DownLoadingInfo(Item item) {

		if(!ToolSingleManager.GetNetWorkState()){
			// When offline, nothing is shown and _currentItem keeps its previous value.
			yield break;
		}
		_thumbailName = item.uIdHash;
		Texture2D _texture = SpotImage();

		if(_texture==null){
			WWW www_tex = new WWW(item.thumbnail_url);
			yield return www_tex;

			if(www_tex.error!=null){
				Debug.LogErrorFormat(www_tex.error);
				yield break;
			}
			//  由于服务器返回错误时返回的是这个情况
			const string PngHead = "PNG";
			Texture2D tex;
			// A body without PNG in its text is treated as a server error and replaced by a
			// bundled fallback image; only real images count toward cache size and are saved.
			if (!www_tex.text.Contains(PngHead)){
				//  默认图片
				tex = Resources.Load("melrolia/texture/errorThum") as Texture2D;
			} else {
				//  本来图片
				tex = www_tex.texture;
				ToolSingleManager.SetCacheSize(www_tex.bytesDownloaded);
				// Saved before Compress so that EncodeToPNG works from the uncompressed pixels.
				SaveThumbnail(tex);
				tex.Compress(false);
			}
			// The sprite takes a 300×200 region from the lower-left corner, so the texture must be
			// at least that size.
			Sprite sp=Sprite.Create(tex, new Rect(0,0,300,200),Vector2.zero);
			_image.sprite = sp;
			_likeCount.text = string.Empty;
			_likeCount.text=item.likeCount.ToString();
			_viewCount.text = string.Empty;
			_viewCount.text = item.viewCount.ToString();
			_modelName.text = string.Empty;
			_modelName.text = item.modelName;
			_userName.text = string.Empty;
			_userName.text = "by "+item.userName;

			tex = null;
			www_tex.Dispose();
		}else {
			Sprite sp=Sprite.Create(_texture, new Rect(0,0,300,200),Vector2.zero);
			_image.sprite = sp;
			_likeCount.text = string.Empty;
			_likeCount.text=item.likeCount.ToString();
			_viewCount.text = string.Empty;
			_viewCount.text = item.viewCount.ToString();
			_modelName.text = string.Empty;
			_modelName.text = item.modelName;
			_userName.text = string.Empty;
			_userName.text = "by "+item.userName;
			_texture = null;
		}
		_currentItem = item;
		Resources.UnloadUnusedAssets();	
	}

	private void  SaveThumbnail(Texture2D tex){
		try {
			byte[] _bytes = tex.EncodeToPNG();
			string _savePathTex = _thumbailName+".png";

			// Write failures are ignored; the cell still shows the texture, which is simply
			// fetched from the network again next time.
			File.WriteAllBytes(this._savePath+_savePathTex, _bytes);

		}catch (Exception){
		}
		
	}

	public string SavePath {
		get {
			return _savePath;
		}
		set {
			_savePath = value;
		}
	}

	private Texture2D SpotImage(){
        try {
            if (File.Exists(this._savePath+_thumbailName+".png")){
                FileStream fs = new FileStream(this._savePath+ _thumbailName + ".png", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                fs.Seek(0, SeekOrigin.Begin);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int) fs.Length);
                fs.Close();
                fs.Dispose();
                // LoadImage replaces the initial 300×200 size with the image's own size.
                Texture2D tex = new Texture2D(300,200);
                tex.LoadImage(buffer);
                buffer = null;
                Resources.UnloadUnusedAssets();
                return tex;

            }
        }
        catch (IOException e){
            Debug.LogErrorFormat(e.ToString());
        }

        return null;
	}

}
