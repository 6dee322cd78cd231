/*
 * Saves and loads serializable objects as .dat files in a persistent data folder, with an _old
 * backup and a _tmp file for each name. Save writes the temp file in full before the current file
 * becomes the backup and the temp file takes its place. Load reads the current file and falls back
 * to the backup, and the two-attempt overload retries on the backup after a failed read.
 */
using System;
using System.IO;
using UnityEngine;

public static class Storage
{
	private enum Postfix
	{
		None,
		Old,
		Temp
	}
	static IStorage _storage = new UStorage();

	public static void Save(ISerializable instance, string name)
	{
		string tmpName = GetFileName(name, Postfix.Temp);
		Stream tempStream = _storage.CreateFile(tmpName);
		if (tempStream == null)
			return;
		string realName = GetFileName(name, Postfix.None);
		string oldName = GetFileName(name, Postfix.Old);
		using (BinaryWriter writer = new BinaryWriter(tempStream))
		{
			instance.Serialize(writer);
		}
		// The previous backup is deleted first because File.Move fails when the destination
		// already exists; the same rule applies to the final move.
		if(_storage.FileExist(realName))
		{
			if(_storage.FileExist(oldName))
				_storage.DeleteFile(oldName);
			_storage.MoveFile(realName, oldName);
		}
		_storage.MoveFile(tmpName, realName);
	}

	public static bool Load(ISerializable instance, string name, bool forceOld, Action<Exception> onError = null)
	{
		Stream fileStream = null;
		string realName = null;
		if(!forceOld)
		{
			realName = GetFileName(name, Postfix.None);
			if(_storage.FileExist(realName))
				fileStream = _storage.OpenFile(realName, FileMode.Open);

		}
		if(fileStream == null)
		{
			realName = GetFileName(name, Postfix.Old);
			if(_storage.FileExist(realName))
				fileStream = _storage.OpenFile(realName, FileMode.Open);
		}
		// When no file is found, a normal attempt reports success so that a missing save is not an
		// error, while a forced backup attempt reports failure.
		if(fileStream == null)
			return !forceOld;

		try
		{
			using (BinaryReader reader = new BinaryReader(fileStream))
			{
				instance.Deserialize(reader);
			}
			Debug.LogFormat("File '{0}' is loaded", realName);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogErrorFormat("File '{0}' is corrupted. Take a look to the next message for more information", realName);
			Debug.LogException(e);
			if(onError != null)
				onError(e);
			return false;
		}
	}

	public static bool Load(ISerializable instance, string name, Action<Exception> onFirstAttemptFailed = null, Action<Exception> onSecondAttemptFailed = null)
	{
		// The first attempt returns false only when a read threw, and only that case triggers the
		// backup retry; for example, a corrupt save.dat leads to loading save_old.dat.
		if(!Load(instance, name, false, onFirstAttemptFailed))
			return Load(instance, name, true, onSecondAttemptFailed);
		return true;
	}

	public static void Delete(string name)
	{
		string fileName = GetFileName(name, Postfix.None);
		string oldName = GetFileName(name, Postfix.Old);
		if(_storage.FileExist(fileName))
			_storage.DeleteFile(fileName);
		if(_storage.FileExist(oldName))
			_storage.DeleteFile(oldName);
	}

	public static bool FileExists(string name)
	{
		string fileName = GetFileName(name, Postfix.None);
		string oldName = GetFileName(name, Postfix.Old);
		return _storage.FileExist(fileName) || _storage.FileExist(oldName);
	}

	static string GetFileName(string name, Postfix postfix)
	{
		return Path.Combine(ralnoBex.uxFoundation.Instance.PersistentDataPath, GetShortFileName(name, postfix));
	}

	static string GetShortFileName(string name, Postfix postfix)
	{
		string postfixStr = string.Empty;
		if(postfix == Postfix.Old)
			postfixStr = "_old";
		else if(postfix == Postfix.Temp)
			postfixStr = "_tmp";
		// For example, name "save" with Old gives "save_old.dat", and None adds no suffix.
		return string.Format("{0}{1}.dat", name, postfixStr);
	}
}
