/*
 * Screen lifecycle on top of Task for the UI tasks. Subclasses fill in the hooks:
 * StartLoadLayerRes creates the layer and CollectAllSpriteForLoadDynamicRes names the sprites.
 * OnLoadResComplete shows the view and must call UnblockUIInput, and UpdateDynamicDataToViewImpl
 * writes data into the view. _uiLayer is kept through Stop, so only the first start loads the
 * layer, and _blockUIInput stays set from each start or resume until the subclass unblocks it.
 * UpdateDynamicDataAndView is the refresh path that UITaskManager uses for a task that is already
 * running.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A screen. Start (and Resume) blocks input, loads the layer the first time or reuses it, collects the
    /// sprites, loads their atlases, then calls OnLoadResComplete. Pause pops the layer; Stop pops it, clears
    /// the controller and forgets it, so the next start finds it again.
    /// </summary>
    public class UITaskBase : Task
    {
        protected ScreenLayer _uiLayer;
        protected UIControllerBase _uiCtrl;
        protected Dictionary<string, SpriteInfo> _spriteDict = new Dictionary<string, SpriteInfo>();
        protected bool _blockUIInput;

        public UITaskBase(string name)
            : base(name)
        {
        }

        protected override bool OnStart()
        {
            StartLoadRes();
            return true;
        }

        protected override bool OnResume()
        {
            StartLoadRes();
            return true;
        }

        protected override void OnPause()
        {
            if (_uiLayer != null)
                SceneManager.instance.PopStack(_uiLayer);
        }

        protected override void OnStop()
        {
            if (_uiLayer != null)
                SceneManager.instance.PopStack(_uiLayer);
            if (_uiCtrl != null)
            {
                _uiCtrl.ClearContext();
                _uiCtrl = null;
            }
        }

        private void StartLoadRes()
        {
            // Input stays blocked from here until the subclass's OnLoadResComplete calls
            // UnblockUIInput.
            BlockUIInput();
            ShowLoading(true);
            // A layer kept from an earlier start only needs its sprites reloaded.
            if (_uiLayer == null)
                StartLoadLayerRes(OnLayerLoadFinished);
            else
                LoadDynamicRes(FinishLoadRes);
        }

        private void FinishLoadRes()
        {
            ShowLoading(false);
            OnLoadResComplete();
        }

        protected virtual void ShowLoading(bool show)
        {
        }

        protected virtual void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
        }

        protected virtual void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            // A task that was paused or stopped while its layer loaded does not go on to load
            // sprites or show the view. A later Resume takes the kept-layer path instead.
            if (state == TaskState.Running)
                LoadDynamicRes(FinishLoadRes);
        }

        /// <summary>
        /// Collects the sprites, loads their atlases with a LoadAssetsTask and sets each atlas, then goes on.
        /// </summary>
        private void LoadDynamicRes(Action onLoaded)
        {
            // The dictionary is refilled on each load, so sprites a subclass no longer reports are
            // dropped.
            _spriteDict.Clear();
            CollectAllSpriteForLoadDynamicRes(_spriteDict);
            // The set loads each atlas once even if several sprites share it, e.g. three sprites
            // in two atlases load two assets.
            HashSet<string> atlasPaths = new HashSet<string>();
            foreach (SpriteInfo sprite in _spriteDict.Values)
                atlasPaths.Add(sprite.atlasPath);
            LoadAssetsTask loadTask = new LoadAssetsTask(null, atlasPaths, new Dictionary<string, UnityEngine.Object>());
            loadTask.onStop += (Task task) =>
            {
                foreach (SpriteInfo sprite in _spriteDict.Values)
                {
                    UnityEngine.Object asset;
                    // A missing atlas is logged and that sprite keeps its previous atlas, but the
                    // loop goes on and onLoaded still runs.
                    if (loadTask.loadedAssets.TryGetValue(sprite.atlasPath, out asset))
                        sprite.atlas = ((GameObject)asset).GetComponent<UIAtlas>();
                    else
                        Debug.LogError("Can't load atlas", sprite.atlasPath);
                }
                onLoaded();
            };
            loadTask.Start();
        }

        protected virtual void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
        }

        protected virtual void OnLoadResComplete()
        {
        }

        protected virtual bool IsNeedReloadDynamicRes()
        {
            return false;
        }

        protected virtual bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        protected virtual void UpdateDynamicDataCacheImpl()
        {
        }

        public void UpdateDynamicDataToView(string param = "")
        {
            UpdateDynamicDataToViewImpl(param);
        }

        protected virtual void UpdateDynamicDataToViewImpl(string param = "")
        {
        }

        /// <summary>
        /// Refreshes the data cache and the sprites when the screen asks for it, then the view.
        /// </summary>
        public void UpdateDynamicDataAndView()
        {
            // The cache refresh runs before the view update so the view reads the new data. When
            // sprites must reload, the view update waits until the atlases are loaded.
            if (IsNeedUpdateDynamicDataCache())
                UpdateDynamicDataCacheImpl();
            if (IsNeedReloadDynamicRes())
                LoadDynamicRes(() => UpdateDynamicDataToView());
            else
                UpdateDynamicDataToView();
        }

        protected void BlockUIInput()
        {
            _blockUIInput = true;
        }

        protected void UnblockUIInput()
        {
            _blockUIInput = false;
        }

        protected virtual void OnUserGuideEnd()
        {
        }

        protected virtual void OnUIMainUIButtonClick()
        {
            // Ignored while loading or when not running. Pausing rather than stopping lets
            // StartUITask resume this screen later with its layer and controller intact.
            if (_blockUIInput || state != TaskState.Running)
                return;
            Pause();
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }
    }

    /// <summary>
    /// Shows the loading layer while its resources load.
    /// </summary>
    public class UITaskBaseWithLoading : UITaskBase
    {
        public UITaskBaseWithLoading(string name)
            : base(name)
        {
        }

        protected override void ShowLoading(bool show)
        {
            // The layer is found or created under the fixed name "LoadingUI", so all tasks with
            // loading share one layer.
            ScreenLayer loadingLayer = SceneManager.instance.FindOrCreateLayer("LoadingUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("LoadingUI"));
            if (show)
                SceneManager.instance.PushStack(loadingLayer);
            else
                SceneManager.instance.PopStack(loadingLayer);
        }
    }
}
