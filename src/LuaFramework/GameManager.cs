/*
 * Bootstraps the game at startup: keeps this object alive across scenes, initialises data and UI,
 * then either copies bundled resources into the writable data directory or goes straight to the
 * update check. Extraction copies every file named in the bundled file list, then the list itself
 * and versions.txt, and chains into the update coroutine. The update check fetches the remote
 * versions.txt, stops on server maintenance or a changed app version, and on a changed hot-update
 * version downloads each changed .unity3d entry before rewriting the local list and versions
 * files. Every successful path ends in ResManager.initialize, whose callback starts Lua and
 * broadcasts the download-finished event.
 */
using UnityEngine;
using Bow.Data;
using Bow.Util;
using LuaFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Bow.UI;

namespace LuaFramework
{
    public partial class GameManager : Manager
    {
        /// <summary>
        /// Full local paths reported finished by the threaded download callback; IsDownOK tests
        /// membership, and the list is cleared at the start of each update check.
        /// </summary>
        private List<string> downloadFiles = new List<string>();
        /// <summary>
        /// Parallel to localFileList: index i here is the remote URL for the local path at index i
        /// there, and both are filled together in the hash comparison loop.
        /// </summary>
        private List<string> urlFileList = new List<string>();
        private List<string> localFileList = new List<string>();
        /// <summary>
        /// Remote and local file lists parsed by AnalyzeTxt, keyed by path relative to the data
        /// directory, which is how the download loop and OnThreadCompleted look entries up.
        /// </summary>
        private Dictionary<string, string> urlMd5Dic;
        private Dictionary<string, string> localMd5Dic;
        /// <summary>
        /// Rebuilt from scratch in OnThreadCompleted as one "key|value" line per localMd5Dic entry.
        /// </summary>
        private string writedFiles;
        /// <summary>
        /// Field initialiser, so ConfigManager.Instance must already be usable when this component
        /// is constructed.
        /// </summary>
        private string filesName = ConfigManager.Instance.FilesName;
        /// <summary>
        /// Total used as the progress denominator; incremented once per queued download.
        /// </summary>
        private int needDownCount;
        private string m_dataPath;
        public bool ExampleMode;
        /// <summary>
        /// Static, so it is shared by every GameManager and set once resources have been
        /// initialised.
        /// </summary>
        protected static bool initialize = false;

        void Awake()
        {
            // All paths below are built by plain concatenation onto this value, so it is expected
            // to end with a directory separator.
            m_dataPath = Util.DataPath;
            Init();
        }

        public void Init()
        {
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            // Data and UI are initialised before the resource check because that check immediately
            // shows the loading view.
            DataManager.Instance.Init();
            GUIManager.Instance.Init();
            CheckExtractResource();
            // -1 is Unity's SleepTimeout.NeverSleep, keeping the screen on during long downloads.
            Screen.sleepTimeout = -1;
            Application.targetFrameRate = 45;
        }


        public void CheckExtractResource()
        {
            
            GUIManager.Instance.LoadingView.Show();
            // All three must be present; if any is missing, extraction runs and first deletes the
            // whole data directory.
            bool isExists = Directory.Exists(m_dataPath) &&
              File.Exists(m_dataPath + filesName) &&
              File.Exists(m_dataPath + "versions.txt");
            //判断已存在文件夹和下载的版本文件列表，不存在都重新解压所有资源
            if (isExists) { StartCoroutine(OnUpdateResource()); return; }   //文件已经解压过了，自己进行更新检查
            StartCoroutine(OnExtractResource());    //启动释放协成 
        }

        IEnumerator OnExtractResource()
        {
            string resPath = Util.AppContentPath();

            // Wiping the directory ensures no stale files from an earlier install survive
            // extraction.
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
            Directory.CreateDirectory(m_dataPath);

            // The bundled list is staged in a temp file because on Android the app content sits
            // inside the package and can only be read through WWW, not File APIs.
            string infileTemp = m_dataPath + "filesTemp.txt";
            string infile = resPath + filesName;

            if (GUIManager.Instance.LoadingView.IsShow)
            {
                GUIManager.Instance.LoadingView.SetUpdateInfo("Unzip...", LoadState.Unzip);
                GUIManager.Instance.LoadingView.UpdateProgress(1, 100);
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(infileTemp, www.bytes);

                }
                yield return 0;
            }
            else File.Copy(infile, infileTemp, true);
            yield return new WaitForEndOfFrame();

            //释放所有文件到数据目录
            string[] files = File.ReadAllLines(infileTemp);
            string[] parts = null;
            string outfileTemp = string.Empty;
            int unzipCount = 0;
            foreach (var file in files)
            {
                // Only the first '|' field, the relative path, is used here; for a line
                // "ui/a.unity3d|x" the source is resPath+"ui/a.unity3d" and the target
                // m_dataPath+"ui/a.unity3d".
                parts = file.Split(new char[] { '|' });
                infileTemp = resPath + parts[0];
                outfileTemp = m_dataPath + parts[0];

                string dir = Path.GetDirectoryName(outfileTemp);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(infileTemp);
                    yield return www;

                    if (www.isDone)
                    {
                        File.WriteAllBytes(outfileTemp, www.bytes);
                        // On Android the count rises only when the request completed, so progress
                        // reflects files actually written.
                        unzipCount++;
                    }
                }
                else
                {
                    if (File.Exists(outfileTemp)) File.Delete(outfileTemp);
                    File.Copy(infileTemp, outfileTemp, true);
                    unzipCount++;
                }
                // Yielding after every file keeps frames rendering; progress then shows, for
                // example, 3 of 10 files.
                yield return new WaitForEndOfFrame();
                GUIManager.Instance.LoadingView.UpdateProgress(unzipCount, files.Length);
            }
            // The file list and versions.txt are copied last, so an interrupted extraction leaves
            // them absent and the next launch's existence check extracts again.
            string outfile = m_dataPath + filesName;
            if (File.Exists(outfile)) File.Delete(outfile);
            string versionsInfile = resPath + "versions.txt";
            string versionsOutfile = m_dataPath + "versions.txt";
            
            if (File.Exists(versionsOutfile))
                File.Delete(versionsOutfile);

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else File.Copy(infile, outfile, true);
            yield return new WaitForEndOfFrame();

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(versionsInfile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(versionsOutfile, www.bytes);
                }
                yield return 0;
            }
            else File.Copy(versionsInfile, versionsOutfile, true);
            yield return new WaitForEndOfFrame();

            //释放完成，开始启动更新资源
            StartCoroutine(OnUpdateResource());
        }

        IEnumerator OnUpdateResource()
        {
            downloadFiles.Clear();
            if(GUIManager.Instance.LoadingView.IsShow)
                GUIManager.Instance.LoadingView.SetUpdateInfo("Checking For Updates",LoadState.Update);

            // With update mode off or in debug, no network request is made and resources
            // initialise from what is already on disk.
            if (!AppConst.UpdateMode || Bow.GameStart.Instance.IsDebug)
            {
                ResManager.initialize(OnResourceInited);
                yield break;
            }                                    
            string url = AppConst.WebUrl;
            // The timestamp query string makes each request URL differ so cached copies are not
            // returned.
            string random = DateTime.Now.ToString("yyyymmddhhmmss");
            string versionUrl = url + "versions.txt" + "?v=" + random;

            WWW versionWww = new WWW(versionUrl);
            yield return versionWww;
            if (versionWww.error != null)
            {
                // Failure is only reported; ResManager is not initialised on this path.
                OnUpdateFailed(string.Empty);
                yield break;
            }
            Dictionary<string, string> versionDic = UnityUtils.AnalyzeTxt(versionWww.text);
            // A serverstate of "0" shows the maintenance alert and stops the flow.
            if (versionDic.ContainsKey("serverstate") && versionDic["serverstate"].Trim() == "0")
            {
                string title = DataManager.Instance.GetLanguageByKey("Set24");
                string desc = DataManager.Instance.GetLanguageByKey("Set46");
                string btnText = DataManager.Instance.GetLanguageByKey("Bow03");
                GUIManager.Instance.AlertView.SetData(title, desc, btnText, AlertType.ServerMaintenance);
                GUIManager.Instance.AlertView.Show();
                yield break;
            }
            Dictionary<string, string> localVersionDic = UnityUtils.AnalyzeTxt(UnityUtils.ReadLocalTxt(m_dataPath + "versions.txt"));
            // Compared only when both files carry appVersion; on a mismatch the data directory and
            // cache are cleared, so the next launch re-extracts from the installed app.
            if (versionDic.ContainsKey("appVersion") && localVersionDic.ContainsKey("appVersion") && (versionDic["appVersion"] != localVersionDic["appVersion"]))
            {
                if (Directory.Exists(m_dataPath))
                    Directory.Delete(m_dataPath, true);
                Caching.CleanCache();
                string title = "NEW CLIENT";
                string desc = "There is a new client available";
                string btnText = DataManager.Instance.GetLanguageByKey("Bow03");
                GUIManager.Instance.AlertView.SetData(title, desc, btnText, AlertType.GoToShopUpdateAPP);
                GUIManager.Instance.AlertView.Show();
                yield break;
            }
            // Downloads happen only when both files carry hotUpdateVersion and the values differ;
            // otherwise control falls straight to ResManager.initialize.
            if (versionDic.ContainsKey("hotUpdateVersion") && localVersionDic.ContainsKey("hotUpdateVersion") && (versionDic["hotUpdateVersion"] != localVersionDic["hotUpdateVersion"]))
            {
                string listUrl = url + filesName + "?v=" + random;
                WWW www = new WWW(listUrl);
                yield return www;

                if (www.error != null)
                {
                    OnUpdateFailed(string.Empty);   //thông báo lỗi cập nhật
                    Debug.Log("MD5文件下载失败！");
                    yield break;
                }
                if (!Directory.Exists(m_dataPath))
                {
                    Directory.CreateDirectory(m_dataPath);
                }

                urlMd5Dic = UnityUtils.AnalyzeTxt(www.text);                    //远程文件列表
                localMd5Dic = UnityUtils.AnalyzeTxt(UnityUtils.ReadLocalTxt(m_dataPath + filesName));

                string urlFile = string.Empty;
                string localFile = string.Empty;
                foreach (var file in urlMd5Dic)
                {
                    // An entry is queued when it is missing locally or its hash string differs,
                    // and only .unity3d entries are downloaded.
                    if (!localMd5Dic.ContainsKey(file.Key) || string.Compare(file.Value, localMd5Dic[file.Key]) != 0)
                    {
                        if (file.Key.EndsWith(".unity3d"))
                        {
                            string localPath = (m_dataPath + file.Key).Trim();
                            // Entries whose path would resolve outside the data directory are
                            // skipped.
                            if (!IsUnderDataPath(localPath)) continue;
                            needDownCount++;
                            urlFileList.Add((url + file.Key + "?random=" + RandomUtility.Range(0, 1000)).Trim());      //需要下载的文件列表
                            localFileList.Add(localPath);
                        }
                    }
                }
                // Files are fetched one at a time; progress shows the index before each request,
                // e.g. 0 of 5 for the first.
                for (int i = 0; i < urlFileList.Count; i++)
                {
                    urlFile = urlFileList[i];
                    localFile = localFileList[i];

                    string dir = Path.GetDirectoryName(localFile);
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    //数量更新
                    GUIManager.Instance.LoadingView.UpdateProgress(i, needDownCount);

                    WWW download = new WWW(urlFile);

                    yield return download;
                    // The first failed download aborts the rest; files already written stay on
                    // disk.
                    if (download.error != null)
                    {
                        OnUpdateFailed(urlFile);
                        yield break;
                    }
                    File.WriteAllBytes(localFile, download.bytes);

                    // Stripping the data path recovers the list key: with m_dataPath "/d/" and
                    // localFile "/d/ui/a.unity3d" the key is "ui/a.unity3d", which indexes
                    // urlMd5Dic.
                    string key = localFile.Replace(m_dataPath, string.Empty);
                    // Appends one "key|hash" line per finished file.
                    StreamWriter sw = File.AppendText(m_dataPath + "files.txt");    //将下载到的文件md5更新到本地文件表
                    sw.WriteLine(key + "|" + urlMd5Dic[key]);
                    sw.Close();
                }

                //将files.txt和version.txt写
                File.WriteAllBytes(m_dataPath + filesName, www.bytes);
                // These are written only after every download succeeded, so after a failure the
                // old hotUpdateVersion remains and the next check compares again.
                File.WriteAllBytes(m_dataPath + "versions.txt", versionWww.bytes);
            }
            ResManager.initialize(OnResourceInited);
        }

        bool IsDownOK(string file)
        {
            return downloadFiles.Contains(file);
        }

        /// <summary>
        /// Resolves both paths to full form and tests the prefix ordinally. The base gets a
        /// trailing separator so "/data" cannot match "/database/x"; "/data/../x" resolves outside
        /// and returns false. Any exception from path resolution also yields false.
        /// </summary>
        private bool IsUnderDataPath(string path)
        {
            try
            {
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(m_dataPath) ? "." : m_dataPath);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                    basePath += Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 启动下载
        /// </summary>
        void BeginDownload(string url, string file)
        {     //线程下载
            // Hands the url and target file to ThreadManager as an "UpdateDownload" event;
            // OnThreadCompleted receives the result.
            GUIManager.Instance.LoadingView.UpdateProgress(downloadFiles.Count, needDownCount);
            object[] param = new object[] { url, file };

            var ev = new ThreadEvent();
            ev.Key = "UpdateDownload";
            ev.evParams.AddRange(param);
            ThreadManager.AddEvent(ev, OnThreadCompleted);   //线程下载
        }

        /// <summary>
        /// 线程完成
        /// </summary>
        void OnThreadCompleted(NotiData data)
        {
            switch (data.evName)
            {
                case "UpdateExtract":
                    {//解压一个完成
                    }
                    break;
                case "UpdateDownload":
                    {
                        writedFiles = string.Empty;
                        // The parameter is the full local path; it is recorded, reduced to its
                        // list key, given the remote hash, and the whole list is rewritten. Both
                        // hash maps must already be filled.
                        string file = data.evParam.ToString();
                        downloadFiles.Add(file);
                        file = file.Replace(m_dataPath, string.Empty);
                        if (localMd5Dic.ContainsKey(file)) localMd5Dic[file] = urlMd5Dic[file];
                        else localMd5Dic.Add(file, urlMd5Dic[file]);
                        foreach (var item in localMd5Dic)
                        {
                            writedFiles += item.Key + "|" + item.Value + "\n";
                        }
                        File.WriteAllText(m_dataPath + filesName, writedFiles);        //写入文件列表
                    }
                    break;
            }
        }
        /// <summary>
        /// 更新失败
        /// </summary>
        void OnUpdateFailed(string file)
        {
            // The file part is empty for version or list failures and holds the URL for a failed
            // download.
            string message = "更新失败!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }

        /// <summary>
        /// 资源初始化结束
        /// </summary>
        public void OnResourceInited()
        {
            LuaManager.InitStart();
            // The branch reads AppFacade.Instance.ExampleMode, not this component's ExampleMode
            // field.
            if (AppFacade.Instance.ExampleMode)
            {
                LuaManager.DoFile("Logic/Game"); 
                LuaManager.DoFile("Logic/Network"); 
                NetManager.OnInit();
                Util.CallMethod("Game", "OnInitOK");
            }
            initialize = true;
            // Sent after the initialize flag is set, so listeners see it as true.
            vp_GlobalEvent.Send(Bow.Event.EventName.DOWNLOAD_FILE_OVER);
        }

        void OnDestroy()
        {
            // Each manager is checked because it may be absent when this object is destroyed.
            if (NetManager != null)
            {
                NetManager.Unload();
            }
            if (LuaManager != null)
            {
                LuaManager.Close();

            }
            Debug.Log("~GameManager was destroyed");
        }

        void OnApplicationQuit()
        {
            // The event name carries whether the loading view is still showing, e.g.
            // "CloseGameTrue".
            Bow.LuaToCS.LuaToCSFunction.TrackAppsFlyerEvent("CloseGame" + GUIManager.Instance.LoadingView.IsShow.ToString(), "0");
        }
    }
}
