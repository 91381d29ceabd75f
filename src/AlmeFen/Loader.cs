using UnityEngine;
using System.Collections;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// Component that runs the asset system's coroutines (the list download). It sits on the
	/// "AssetbundleLoader" object; one is made on demand when none exists.
	/// </summary>
	//-----------------------------------------------------------------------
	public class Loader : MonoBehaviour
	{
		private static Loader instance = null;

		public static Coroutine Run( IEnumerator routine )
		{
			if( instance == null ) {
				GameObject obj = new GameObject( "AlmeFen.Loader" );
				obj.AddComponent<Loader>();
				DontDestroyOnLoad( obj );
			}
			return instance.StartCoroutine( routine );
		}

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if( instance == this ) {
				instance = null;
			}
		}
	}

}	// AlmeFen
