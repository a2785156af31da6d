/*
 * Thin static wrappers over System.IO.File for reading, writing and checking whole text files by
 * path.
 */
using UnityEngine;
using System.IO;

public static class FileTools {
	public static string Read(string path) {
		return File.ReadAllText(path);
	}
	
	public static void Write( string path, string contents ) {
		File.WriteAllText ( path, contents );
	}
	
	public static bool Exists( string path ) {
		return File.Exists ( path );
	}
}
