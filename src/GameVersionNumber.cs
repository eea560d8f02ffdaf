/*
 * Lazily builds a VersionObject from the executing assembly's version string and logs its full
 * form on Start.
 */
using System.Reflection;
using UnityEngine;

public class GameVersionNumber : Singleton<GameVersionNumber>
{
	[System.Serializable]
	public class VersionObject
	{
		public string full;
		
		public string major;
		public string minor;
		public string build;
		public string revision;

		/// <summary>
		/// Splits on '.' and fills only as many parts as exist, so "1.2" leaves build and revision
		/// null.
		/// </summary>
		public VersionObject(string s)
		{
			full = s;

			// split
			string[] words = full.Split(new char[] { '.' });

			// major
			if (words.Length >= 1)
				major = words[0];

			// minor
			if (words.Length >= 2)
				minor = words[1];

			// build
			if (words.Length >= 3)
				build = words[2];

			// revision
			if (words.Length >= 4)
				revision = words[3];
		}
	}
	private VersionObject version;
	public VersionObject Version
	{
		get
		{
			// Created on first access and cached, so Start builds it if nothing read it earlier.
			if (version == null)
				version = new VersionObject(Assembly.GetExecutingAssembly().GetName().Version.ToString());
			return version;
		}
	}

	public bool	ShowVersionDuringStart = true;

	void	Start()
	{
		Debug.Log(string.Format("GameVersion {0}", Version.full));
	}
}
