/*
 * Writes a one-line text file into the Missions folder under the data path. A coroutine then reads
 * the file back and posts its bytes as a multipart form file to a remote upload script, printing
 * the outcome of each step.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class Server : MonoBehaviour {
	// Use this for initialization
	void Start () {
		StreamWriter writer = new StreamWriter (Application.dataPath + "/Missions/server.txt");
		writer.WriteLine ("Red Team");
		writer.Close ();
		StartCoroutine (Upload ());
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator Upload()
	{
		print ("hello");
		WWW file = new WWW ("file://" + Application.dataPath + "/Missions/server.txt");
		// Each yield waits for its request to finish before that request's error field is checked.
		yield return  file;
		if (file.error == null) {
			print ("Good");
		} 
		else 
		{
			print ("NULL");
		}
		FileStream stream = File.OpenRead (Application.dataPath + "/Missions/server.txt");
		byte[] fileByte = new byte[stream.Length];
		stream.Read (fileByte, 0, fileByte.Length);
		stream.Close ();

		WWWForm post = new WWWForm();
		post.AddBinaryData ("file", fileByte, "server.txt", "text/plain");

		WWW upload = new WWW ("http://missions.example/UploadManager.php", post);
		yield return upload;

		if (upload.error != null)
		{
			print (upload.error);
		} 
		else 
		{
			print ("Finished Uploading Screenshot");
		}
	}
}
