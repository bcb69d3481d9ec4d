/*
 * Reads and writes files as plain text or as a MessagePack list of string-keyed dictionaries,
 * using MsgPack's BoxingPacker in both directions. Load and LoadText return null for a missing
 * file, and both Save overloads overwrite any existing file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MsgPack;

public class CyteFenFile {
	public CyteFenFile () {}
	
	public static byte[] EncodeList(IList<Dictionary<string,object>> message){
		BoxingPacker packer = new BoxingPacker ();

		return packer.Pack(message);
	} 
	
	public static List<Dictionary<string,object>> DecodeList(byte[] message){
		BoxingPacker packer = new BoxingPacker ();
		
		// The top-level packed value must be an array whose items are maps, or a cast here or
		// below throws.
		List<object> packed = (List<object>)packer.Unpack (message);
		
		List<Dictionary<string,object>> unpacked = new List<Dictionary<string, object>> ();
		
		for(int i = 0; i < packed.Count; i++){
			unpacked.Add((Dictionary<string,object>)packed[i]);
		}
		
		return unpacked;
	}
	
	public static bool Exists(string filePath){
		return File.Exists (filePath);
	}
	
	public static void Save(string filePath, List<Dictionary<string,object>> data){
		byte[] packed = EncodeList (data);
		File.WriteAllBytes (filePath, packed);
	}

	public static void Save(string filePath, string data){
		File.WriteAllText (filePath, data);
	}
	
	public static List<Dictionary<string,object>> Load(string filePath){
		if (File.Exists (filePath)) {
			byte[] packed = File.ReadAllBytes(filePath);
			return DecodeList(packed);
		}
		
		// Null tells a missing file apart from a file holding an empty list.
		return null;
	}

	public static string LoadText(string filePath){
		if (File.Exists (filePath)) {
			return File.ReadAllText(filePath);
		}
		
		return null;
	}
}
