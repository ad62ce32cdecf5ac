/*
 * On Awake, calls NvAPI_Initialize from nvapi.dll and ignores any exception, so systems without
 * that library keep running.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class UseGraphics : MonoBehaviour {
	private class OptimusEnabler
	{
		[DllImport("nvapi.dll", EntryPoint="NvAPI_Initialize")]
		public static extern int NvAPI_Initialize();
	}

	void Awake(){

		try{
			OptimusEnabler.NvAPI_Initialize();
		}catch{}
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
