/*
 * Builds bundle paths from game data and hands them to the GkBundleLoader component found in the
 * scene. Roots come from GkSystemInformation, with the bundle root used instead of the game data
 * root when GkPlatform.IsBundleLocal is set, plus a per-type folder and the ".gab" extension.
 * Initialize must run first because every loader call goes through pkBundleLoader. Characters can
 * be preloaded as hidden templates under the loader. Their extension-free paths are recorded in
 * kPreloadData, and user character loads then copy those templates instead of loading again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GAME;
using ObvaTec;
using BradaRen;

namespace RenbeRia
{
	#region - [Bundle Manager] -

	public class GkBundleManager : TSingleton<GkBundleManager>
	{
		private GkBundleLoader										pkBundleLoader;
		/// <summary>
		/// Paths (root + "char/" + bundle name, without extension) of characters preloaded
		/// successfully. LoadChar must build the same string to find them.
		/// </summary>
		private List<string>										kPreloadData;

		private GkBundleManager ()
		{
			kPreloadData = new List<string>();
		}

		#region - [Init] -

		public bool Initialize()
		{
			// Needs a scene object named "_BundleLoader" with a GkBundleLoader. Otherwise
			// pkBundleLoader stays unset and later loads throw.
			GameObject rootbundle = GameObject.Find("_BundleLoader");
			if (rootbundle != null)
			{
				pkBundleLoader = rootbundle.GetComponent<GkBundleLoader>();
				if(pkBundleLoader != null)
				{
					pkBundleLoader.Init();

					pkBundleLoader.gameObject.isStatic = true;
				}
			}
			// Clearing this matches the loader's Init, which also forgets its cached bundles.
			kPreloadData.Clear ();

			return true;
		}

		#endregion

		#region - [Preload] -

		/// <summary>
		/// Preloads every character kind that passes IsATB for useratb and has a bundle name. A
		/// kind is recorded only when the loader returns "0", so a failed kind is tried again on
		/// the next call.
		/// </summary>
		public void PreloadCharRace(long useratb)
		{
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "char/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "char/";
			}
			
			string punloadbundlepath = string.Empty;
			string pkloadresult = string.Empty;
			
			Dictionary<string, GkBaseData> pkdatalist = TSingleton<GkGameDataManager>.Instance.GetAllData(GkBaseData.eGameDataType.eGDT_CHAR_KINDINFO);
			foreach(string key in pkdatalist.Keys)
			{
				CHAR_KINDINFO kindinfo = pkdatalist[key] as CHAR_KINDINFO;
				if (kindinfo == null) continue;

				// do not loaded object
				if (kindinfo.IsATB (useratb) == false || kindinfo.BUNDLE.Length <= 0)
					continue;
				
				// Skips kinds already preloaded, and also two kinds that share one bundle after
				// the first succeeds.
				if (kPreloadData.Contains(bundleroot + kindinfo.BUNDLE))
				{
					continue;
				}
				
				punloadbundlepath = bundleroot + kindinfo.BUNDLE + GkBundleInfo.BUNDLE_EXT;
				
				pkloadresult = pkBundleLoader.LoadCharAssetBundle(punloadbundlepath, null);
				
				if (pkloadresult == "0")
				{
					kPreloadData.Add(bundleroot + kindinfo.BUNDLE);
				}
			}
		}

		/// <summary>
		/// Looks for a template child under the loader by lowercase name, which matches the
		/// lowercase name given by LoadSync, and returns an inactive copy. Returns null if no
		/// template is found.
		/// </summary>
		public GameObject CopyRaceCharFromRoot(string name, GameObject _parent)
		{
			Transform loadedchar = SPUtil.GetChild(pkBundleLoader.transform, name.ToLower());
			
			GameObject retval = null;
			if (loadedchar != null)
			{
				retval = (GameObject)GameObject.Instantiate(loadedchar.gameObject);
			}
			
			if (retval != null && _parent != null)
			{
				retval.transform.parent = _parent.transform;
			}
			
			return retval;
		}

		private void AttachCharAnimation(GameObject charobj)
		{
			// Copies the Animation from an "anim" child of the loader, if one exists, onto
			// charobj.
			Transform animchar = SPUtil.GetChild(pkBundleLoader.transform, "anim");
			
			if (animchar != null)
			{
				Animation copybone = CopyAnimation(animchar.gameObject, charobj);
				if (copybone != null)
				{
					Debug.LogWarning("CopyComponent<Animation> Successful.");
				}
			}
		}

		/// <summary>
		/// Always adds a new Animation to destination. Clips are copied, with looping wrap mode,
		/// only when original has an Animation.
		/// </summary>
		private Animation CopyAnimation(GameObject original, GameObject destination)
		{
			Animation oria = original.GetComponent<Animation>();
			Animation dest = destination.AddComponent<Animation>();

			if(oria != null && dest != null)
			{
				dest.clip = oria.clip;
				dest.wrapMode = WrapMode.Loop;

				// Tries each eCharAniType from Stay1 while its integer value is below 20, using
				// the lowercased enum name as the clip name to look up and to add.
				for(eCharAniType ani = eCharAniType.Stay1; (int)ani < 20; ani++)
				{
					string anicode = ani.ToString().ToLower();
					AnimationClip aniclip = oria.GetClip(anicode);
					if(aniclip != null)
					{
						dest.AddClip(aniclip, anicode);
					}
				}
			}

			return dest;
		}

		#endregion

		#region - [Char] -

		/// <summary>
		/// Loads from the folder named by chartype (e.g. "npc/"), which also picks the manifest
		/// type. Preloaded templates are not used, so each call creates a fresh instance. Returns
		/// null, with a warning, on failure.
		/// </summary>
		public GameObject CreateChar (int charkind, GameObject _parent, string chartype)
		{
			CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
			if (kindinfo == null)
			{
				return null;
			}

			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + chartype + "/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath()  + chartype + "/";
			}
			
			string punloadbundlepath = string.Empty;
			if (kindinfo.BUNDLE.Length <= 0)
			{
				return null;
			}

			punloadbundlepath = bundleroot + kindinfo.BUNDLE + GkBundleInfo.BUNDLE_EXT;
			
			GameObject pkLoadCharObject = pkBundleLoader.LoadCharToGameObject (punloadbundlepath, _parent, chartype);
			
			if (pkLoadCharObject == null)
			{
				Debug.LogWarning("LoadChar Failed : " + punloadbundlepath);
			}

			return pkLoadCharObject;
		}

		public GameObject CreateCharUser (int charkind, GameObject _parent)
		{
			return LoadChar ("char", charkind, _parent);
		}

		/// <summary>
		/// Always looks in "char/" whatever bundleroot is. It returns a copy of a preloaded
		/// template when one exists, and otherwise loads the bundle directly.
		/// </summary>
		private GameObject LoadChar (string bundleroot, int charkind, GameObject _parent)
		{
			CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
			if (kindinfo == null)
			{
				return null;
			}
			
			string weaponbundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "char/";
			
			if (GkPlatform.IsBundleLocal)
			{
				weaponbundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath()  + "char/";
			}
			
			string punloadbundlepath = string.Empty;
			if (kindinfo.BUNDLE.Length <= 0)
			{
				return null;
			}

			if (kPreloadData.Contains (weaponbundleroot + kindinfo.BUNDLE))
			{
				return CopyRaceCharFromRoot(kindinfo.BUNDLE, _parent);
			}
			
			punloadbundlepath = weaponbundleroot + kindinfo.BUNDLE + GkBundleInfo.BUNDLE_EXT;
			
			GameObject pkLoadCharObject = pkBundleLoader.LoadCharUserToGameObject (punloadbundlepath, _parent);
			
			if (pkLoadCharObject == null)
			{
				Debug.LogWarning("LoadChar Failed : " + punloadbundlepath);
			}

			return pkLoadCharObject;
		}

		#endregion

		#region - [MAP] -

		/// <summary>
		/// Looks up MAP_INFO by index and loads its BUNDLE by name. Does nothing if the entry is
		/// missing or of another type.
		/// </summary>
		public void LoadMap(int mapindex)
		{
			GkBaseData baseData = TSingleton<GkGameDataManager>.Instance.GetGameDataInfo(GkBaseData.eGameDataType.eGDT_MAP_INFO, mapindex.ToString());
			if (baseData != null)
			{
				MAP_INFO mapdata = baseData as MAP_INFO;
				if (mapdata != null)
				{
					LoadMap(mapdata.BUNDLE);
				}
			}
		}
		
		public void LoadMap(string mapname)
		{
			
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + 	"map/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "map/";
			}
			
			string punloadbundlepath = bundleroot + mapname + GkBundleInfo.BUNDLE_EXT;
			
			string pkloadresult = pkBundleLoader.LoadMapAssetBundle(punloadbundlepath);
		}
		
		public void LoadSkyBox()
		{
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + 	"map/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "map/";
			}
			
			// All maps share one skybox bundle, "map/skybox.gab".
			string punloadbundlepath = bundleroot + "skybox" + GkBundleInfo.BUNDLE_EXT;
			
			string pkloadresult = pkBundleLoader.LoadSkyBoxAssetBundle(punloadbundlepath);
		}
		
		#endregion
		
		#region - [Effect] -

		public GameObject LoadEffect(string effectname)
		{
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "effect/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "effect/";
			}
			
			// For example, "fire" gives root + "effect/fire.gab". The loader then takes the
			// manifest "effect" from that folder and the prefab "fire".
			string punloadbundlepath = bundleroot + effectname + GkBundleInfo.BUNDLE_EXT;
			
			GameObject pkLoadObj = pkBundleLoader.LoadEffectAssetBundle(punloadbundlepath);
			
			return pkLoadObj;
		}

		#endregion

		#region - [Misc] -

		public GameObject LoadMiscFlag(string raceinfo, string ally)
		{
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + 	"misc/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "misc/";
			}
			// Files with an ally come from "misc/raceflag.gab" and files without one from
			// "misc/flag.gab". The loader then picks the material by raceinfo and ally.
			if (ally.Length > 0)
			{
				bundleroot += "race";
			}
			
			string punloadbundlepath = bundleroot + "flag" + GkBundleInfo.BUNDLE_EXT;
			
			GameObject pkLoadObj = pkBundleLoader.LoadMiscAssetBundle(punloadbundlepath, raceinfo, ally);
			
			return pkLoadObj;
		}

		#endregion

		#region - [Weapon] -

		public GameObject LoadWeapon(string weaponname)
		{
			
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + 	"weapon/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "weapon/";
			}
			
			string punloadbundlepath = bundleroot + weaponname + GkBundleInfo.BUNDLE_EXT;
			
			GameObject pkLoadObj = pkBundleLoader.LoadWeaponAssetBundle(punloadbundlepath);

			if (pkLoadObj == null)
			{
				return null;
			}

			// A "Distortion" child, if present, starts disabled on every loaded weapon.
			Transform child = SPUtil.GetChild(pkLoadObj.transform, "Distortion");
			
			if (child != null)
			{
				child.gameObject.SetActive(false);
			}

			return pkLoadObj;
		}

		#endregion

		#region - [Sound] -

		/// <summary>
		/// Returns false only if the sound manifest is missing. Loading the bundle itself is left
		/// to the asyncload coroutine.
		/// </summary>
		public bool LoadSoundAsync(string audioname, LoadAsyncCallback asyncload)
		{
			string bundleroot = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "sound/";
			
			if (GkPlatform.IsBundleLocal)
			{
				bundleroot = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "sound/";
			}
			
			string punloadbundlepath = bundleroot + audioname + GkBundleInfo.BUNDLE_EXT;
			return pkBundleLoader.LoadSoundAssetBundle(punloadbundlepath, asyncload);
		}

		#endregion

#region - [Unload] -

		/// <summary>
		/// Forwards to the loader's two-step unload, so one call may only reset its counter.
		/// </summary>
		public void UnloadBundle ()
		{
			pkBundleLoader.UnloadBundleData();
		}

#endregion
	}

	#endregion
}
