/*
 * Loads Unity asset bundles from disk synchronously and instantiates a prefab or material from
 * them, caching each opened bundle by file name. Every load type first needs its manifest bundle.
 * That manifest is loaded once into pkBundleManiFest from the same folder and is named after the
 * load type's enum member. LoadSync does the shared work for characters, maps, effects and weapons
 * and leaves the new instance in pkLoadObj, which the public loaders then position, parent or
 * hide. Skybox and misc loads repeat those steps inline, and sound only builds a path for a
 * caller-supplied coroutine. nBundleCount counts bundles added since the last unload request and
 * decides whether UnloadBundleData really unloads.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using GAME;
using ObvaTec;
using BradaRen;

namespace RenbeRia
{
	#region - [Resource Loader] -

	public class GkBundleLoader : MonoBehaviour
	{
		/// <summary>
		/// Holds one manifest per load type. A null entry means the manifest is not loaded yet or
		/// failed to load.
		/// </summary>
		private AssetBundleManifest[]							pkBundleManiFest;
		
		/// <summary>
		/// Holds the most recent instance created by LoadSync or LoadMiscAssetBundle. The public
		/// loaders read it straight after a successful load.
		/// </summary>
		private GameObject										pkLoadObj = null;
		/// <summary>
		/// Opened bundles, keyed by file name without extension or folder, so bundles with the same
		/// name in different folders share one entry.
		/// </summary>
		private Dictionary<string, AssetBundle>					pkLoadedBundleList = null;
		/// <summary>
		/// Number of bundles added to the cache since the last unload request.
		/// </summary>
		private int												nBundleCount = 0;

		public GkBundleLoader()
		{
			// One slot per load type, indexed by the enum value, so MAX_BUNDLELOAD_NUM must stay the
			// last enum member.
			pkBundleManiFest	= new AssetBundleManifest[(int)eBundleLoadType.MAX_BUNDLELOAD_NUM];
			pkLoadedBundleList	= new Dictionary<string, AssetBundle>();

			Init();
		}

		/// <summary>
		/// Clears the manifest slots, the bundle cache and the counter. It does not unload the
		/// bundles it forgets.
		/// </summary>
		public void Init()
		{
			for(int i=0; i<(int)eBundleLoadType.MAX_BUNDLELOAD_NUM; i++)
			{
				pkBundleManiFest[i] = null;
			}
			
			pkLoadedBundleList.Clear();
			
			nBundleCount	= 0;
		}
		
		private void LoadBundleManiFest ( eBundleLoadType loadtype, string datapath)
		{
			// already loaded
			if (pkBundleManiFest[(int)loadtype] != null)
				return;
			
			string dirname = System.IO.Path.GetDirectoryName(datapath);

			// Maps the load type to a manifest file next to the bundle. For example, BLT_EFFECT
			// becomes "EFFECT", then "effect", so "root/effect/fire.gab" uses
			// "root/effect/effect".
			string manifesttype = loadtype.ToString().Replace("BLT_", string.Empty);
			string manifestname = string.Format("{0}/{1}", dirname, manifesttype.ToLower());
			
			AssetBundle manifestBundle = AssetBundle.LoadFromFile( manifestname );
			if (manifestBundle == null)
			{
				return;
			}

			// "AssetBundleManifest" is the asset name Unity gives the manifest inside a manifest
			// bundle.
			pkBundleManiFest[(int)loadtype] = manifestBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
		}
		
		/// <summary>
		/// Returns true only if the manifest for this type is, or has just become, available. Every
		/// loader calls this before opening a bundle.
		/// </summary>
		private bool CheckManiFest(eBundleLoadType loadtype, string datapath)
		{
			if ( pkBundleManiFest[(int)loadtype] == null)
			{
				LoadBundleManiFest(loadtype, datapath);
				
				if (pkBundleManiFest[(int)loadtype] == null)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Opens or reuses the bundle named by datapath, picks its GameObject, instantiates it into
		/// pkLoadObj and adjusts it. Returns false on a missing manifest, bundle or asset, leaving
		/// pkLoadObj unchanged in those cases.
		/// </summary>
		private bool LoadSync (eBundleLoadType loadtype, string datapath)
		{
			if (!CheckManiFest(loadtype, datapath))
			{
				return false;
			}

			string dirname = System.IO.Path.GetDirectoryName(datapath);
			string fullname = System.IO.Path.GetFileNameWithoutExtension(datapath);
			string bundlename = fullname + GkBundleInfo.BUNDLE_EXT;

			bool isalready	= false;
			AssetBundle pkbundle = null;
			// A cached bundle is reused because opening the same bundle file twice is not allowed
			// by Unity. isalready keeps the cache and counter from being updated a second time.
			if(pkLoadedBundleList.ContainsKey(fullname))
			{
				pkbundle	= pkLoadedBundleList[fullname] as AssetBundle;
				isalready	= true;
			}
			else
			{
				pkbundle	= AssetBundle.LoadFromFile(dirname + "/" + bundlename);
			}
			
			if (pkbundle == null)
			{
				return false;
			}
			
			GameObject pkLoadObject = null;
			// Map bundles take the first GameObject found rather than one matched by name. Other
			// types expect a prefab with the same name as the bundle file.
			if (loadtype == eBundleLoadType.BLT_MAP)
			{
				GameObject[] pkmaps = pkbundle.LoadAllAssets<GameObject>();
				
				if (pkmaps == null || pkmaps.Length == 0)
				{
					return false;
				}
				
				pkLoadObject = pkmaps[0];
			}
			else
			{
				pkLoadObject = pkbundle.LoadAsset<GameObject>(fullname);
			}

			if (pkLoadObject == null)
			{
				return false;
			}

			pkLoadObj = (GameObject)GameObject.Instantiate(pkLoadObject);
			
			string replacename = pkLoadObj.name;

			// For example, "Knight(Clone)" becomes "knight". CopyRaceCharFromRoot depends on this
			// lowercase name to find preloaded characters.
			pkLoadObj.name = replacename.Replace("(Clone)", string.Empty).ToLower();

			if (GkPlatform.IsEditor)
			{
				SPUtil.SetEditorShaderConvert(pkLoadObj);
			}
			
			// Hierarchy scaling makes particle systems follow the scale of their parent
			// transforms.
			ParticleSystem[] particlesystems = pkLoadObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem pe in particlesystems)
			{
				ParticleSystem.MainModule mainmod	= pe.main;
				mainmod.scalingMode					= ParticleSystemScalingMode.Hierarchy;
			}

			// Only a newly opened bundle is cached and counted.
			if (isalready == true)
				return true;

			pkLoadedBundleList.Add(fullname, pkbundle);
			nBundleCount ++;

			return true;
		}
		
#region - [Load Char] -

		/// <summary>
		/// Loads a character-type bundle and hides the instance under _parent, or under this loader
		/// when _parent is null. Returns null on failure.
		/// </summary>
		private GameObject InnerLoadCharAssetBundle(string datapath, GameObject _parent, string chartype)
		{
			eBundleLoadType loadtype = eBundleLoadType.BLT_CHAR;

			// Any chartype not listed keeps the BLT_CHAR default, so it uses the "char" manifest.
			switch (chartype)
			{
			case "char": loadtype = eBundleLoadType.BLT_CHAR; break;
			case "npc": loadtype = eBundleLoadType.BLT_NPC; break;
			case "object": loadtype = eBundleLoadType.BLT_OBJECT; break;
			case "monster": loadtype = eBundleLoadType.BLT_MONSTER; break;
			}

			bool result = LoadSync (loadtype, datapath);
			if (result == false)
			{
				return null;
			}

			if (_parent == null)
			{
				pkLoadObj.transform.parent = this.transform;
			}
			else
			{
				pkLoadObj.transform.parent = _parent.transform;
			}

			// Instances are left inactive. Preloaded ones under the loader act as templates, and
			// copies made with Instantiate start inactive too.
			pkLoadObj.SetActive(false);

			return pkLoadObj;
		}

		/// <summary>
		/// Returns "0" on success and "1" on failure, the string codes that
		/// GkBundleManager.PreloadCharRace checks for.
		/// </summary>
		public string LoadCharAssetBundle(string datapath, GameObject _parent)
		{
			string result = "1";
			GameObject pkobject = InnerLoadCharAssetBundle(datapath, _parent, "char");
			if(pkobject != null)
			{
				result = "0";
			}

			return result;
		}

		public GameObject LoadCharUserToGameObject(string datapath, GameObject _parent)
		{
			GameObject pkobject = InnerLoadCharAssetBundle (datapath, _parent, "char");
			return pkobject;
		}

		public GameObject LoadCharToGameObject(string datapath, GameObject _parent, string chartype)
		{
			GameObject pkobject = InnerLoadCharAssetBundle(datapath, _parent, chartype);
			return pkobject;
		}

#endregion
		
		/// <summary>
		/// The map instance is not parented, only moved to local origin. Returns "0" or "1" like
		/// the character loader.
		/// </summary>
		public string LoadMapAssetBundle(string datapath)
		{
			bool result = LoadSync (eBundleLoadType.BLT_MAP, datapath);
			if (result == false)
			{
				return "1";
			}

			pkLoadObj.transform.localPosition = Vector3.zero;
			
			// Puts every object with a MeshCollider, along with its children, on the "Map" layer.
			MeshCollider[] pkcols = pkLoadObj.GetComponentsInChildren<MeshCollider>();

			int i;
			for (i=0; i<pkcols.Length; i++)
			{
				if (pkcols[i].transform == null)
					continue;
				
				SPUtil._SetLayerRecursively( LayerMask.NameToLayer("Map"), pkcols[i].transform);
			}
			
			Transform area = SPUtil.GetChild(pkLoadObj.transform, "Area");
			if (area != null)
			{
				MeshFilter[] filters = area.GetComponentsInChildren<MeshFilter>();
				
				foreach(MeshFilter filter in filters)
				{
					// Area meshes without any collider get a MeshCollider built from their mesh,
					// so the whole "Area" subtree can be hit on the "Map" layer.
					if (filter.gameObject.GetComponent<Collider>() == null)
					{
						MeshCollider backcol = filter.gameObject.AddComponent<MeshCollider>();
						if (backcol != null)
							backcol.sharedMesh = filter.mesh;
					}
				}

				SPUtil._SetLayerRecursively( LayerMask.NameToLayer("Map"), area);
			}
			
			return "0";
		}

		/// <summary>
		/// Uses the map manifest. Returns "1" if the manifest is missing, "2" if the bundle is
		/// missing, "3" if the "Skybox" material is missing, and "0" after the copy is set as the
		/// scene skybox.
		/// </summary>
		public string LoadSkyBoxAssetBundle(string datapath)
		{
			if (!CheckManiFest(eBundleLoadType.BLT_MAP, datapath))
			{
				return "1";
			}

			string dirname = System.IO.Path.GetDirectoryName(datapath);
			string fullname = System.IO.Path.GetFileNameWithoutExtension(datapath);
			string bundlename = fullname + GkBundleInfo.BUNDLE_EXT;
			
			bool isalready	= false;
			AssetBundle pkbundle = null;
			if(pkLoadedBundleList.ContainsKey(fullname))
			{
				pkbundle	= pkLoadedBundleList[fullname] as AssetBundle;
				isalready	= true;
			}
			else
			{
				pkbundle	= AssetBundle.LoadFromFile(dirname + "/" + bundlename);
			}
			
			if (pkbundle == null)
			{
				return "2";
			}
			
			Material pkmat = pkbundle.LoadAsset<Material>("Skybox");
			
			if (pkmat == null)
			{
				return "3";
			}

			// A copy of the material is assigned, so the bundle's own asset is left unchanged.
			Material pkloadmat = GameObject.Instantiate(pkmat) as Material;

			string replacename = pkloadmat.name;

			pkloadmat.name = replacename.Replace("(Clone)", string.Empty);

			if (GkPlatform.IsEditor)
			{
				SPUtil.SetEditorShaderConvert(pkloadmat);
			}

			RenderSettings.skybox = pkloadmat;

			if (isalready == true)
				return "0";

			pkLoadedBundleList.Add(fullname, pkbundle);
			nBundleCount ++;

			return "0";
		}

		public GameObject LoadEffectAssetBundle(string datapath)
		{
			bool result = LoadSync(eBundleLoadType.BLT_EFFECT, datapath);
			if (result == false)
			{
				return null;
			}
			
			pkLoadObj.transform.localPosition = Vector3.zero;

			return pkLoadObj;
		}

		/// <summary>
		/// Instantiates the prefab named after the bundle file and swaps its first
		/// SkinnedMeshRenderer material, searching inactive children as well. A missing material or
		/// renderer leaves the prefab's own material in place. The name keeps its case here.
		/// </summary>
		public GameObject LoadMiscAssetBundle(string datapath, string raceinfo, string ally)
		{
			if (!CheckManiFest(eBundleLoadType.BLT_MISC, datapath))
			{
				return null;
			}
			
			string dirname = System.IO.Path.GetDirectoryName(datapath);
			string fullname = System.IO.Path.GetFileNameWithoutExtension(datapath);
			string bundlename = fullname + GkBundleInfo.BUNDLE_EXT;
			
			bool isalready	= false;
			AssetBundle pkbundle = null;
			if(pkLoadedBundleList.ContainsKey(fullname))
			{
				pkbundle	= pkLoadedBundleList[fullname] as AssetBundle;
				isalready	= true;
			}
			else
			{
				pkbundle	= AssetBundle.LoadFromFile(dirname + "/" + bundlename);
			}
			
			if (pkbundle == null)
			{
				return null;
			}
			
			GameObject pkobject = pkbundle.LoadAsset<GameObject>(fullname);
			
			if (pkobject == null)
			{
				return null;
			}

			pkLoadObj = (GameObject)GameObject.Instantiate(pkobject);
			
			string replacename = pkLoadObj.name;
			pkLoadObj.name = replacename.Replace("(Clone)", string.Empty);
			
			Material mat;
			Renderer render;
			// With no ally, the material is raceinfo + "_Flag". Otherwise it is raceinfo + ally,
			// for example "Elf" + "Red" gives "ElfRed". ally must not be null.
			if (ally.Length == 0)
			{
				mat = pkbundle.LoadAsset<Material>(raceinfo + "_Flag");
				if (mat != null)
				{
					render = pkLoadObj.GetComponentInChildren<SkinnedMeshRenderer>(true);
					if (render != null)
					{
						render.material = mat;
					}
				}
			}
			else
			{
				mat = pkbundle.LoadAsset<Material>(raceinfo + ally);
				if (mat != null)
				{
					render = pkLoadObj.GetComponentInChildren<SkinnedMeshRenderer>(true);
					if (render != null)
					{
						render.material = mat;
					}
				}
			}

			if (GkPlatform.IsEditor)
			{
				SPUtil.SetEditorShaderConvert(pkLoadObj);
			}

			ParticleSystem[] particlesystems = pkLoadObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem pe in particlesystems)
			{
				ParticleSystem.MainModule mainmod = pe.main;
				mainmod.scalingMode	= ParticleSystemScalingMode.Hierarchy;
			}

			if (isalready == true)
				return pkLoadObj;

			pkLoadedBundleList.Add(fullname, pkbundle);
			nBundleCount ++;

			return pkLoadObj;
		}
		
		public GameObject LoadWeaponAssetBundle(string datapath)
		{
			bool result = LoadSync(eBundleLoadType.BLT_WEAPON, datapath);
			if (result == false)
			{
				return null;
			}
			
			pkLoadObj.transform.localPosition = Vector3.zero;
			
			return pkLoadObj;
		}

		/// <summary>
		/// Checks the sound manifest, then hands the bundle path and its name to the caller's
		/// coroutine. The bundle is neither opened nor cached here.
		/// </summary>
		public bool LoadSoundAssetBundle(string datapath, LoadAsyncCallback asyncload)
		{
			if (!CheckManiFest(eBundleLoadType.BLT_SOUND, datapath))
			{
				return false;
			}

			string dirname = System.IO.Path.GetDirectoryName(datapath);
			string fullname = System.IO.Path.GetFileNameWithoutExtension(datapath);
			string bundlename = fullname + GkBundleInfo.BUNDLE_EXT;

			StartCoroutine(asyncload(dirname + "/" + bundlename, fullname));
			return true;
		}
		
		/// <summary>
		/// Two-step unload. A call made after new bundles were cached only resets the counter. The
		/// next call, if nothing new was cached in between, unloads all bundles and clears the
		/// cache.
		/// </summary>
		public void UnloadBundleData()
		{
			if ( pkLoadedBundleList.Count == 0 )
				return;
			
			// reload
			if (nBundleCount > 0)
			{
				nBundleCount = 0;
				return;
			}
			
			foreach ( AssetBundle bundle in pkLoadedBundleList.Values )
			{
				// Unload(false) frees bundle data but keeps objects already loaded or instantiated
				// from it.
				bundle.Unload (false);
			}
			
			pkLoadedBundleList.Clear();
		}
	}
	
	#endregion
}
