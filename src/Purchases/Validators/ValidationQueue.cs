/*
 * Keeps a persistent queue of text commands, one file per command in a base directory, named by a
 * zero-padded counter. init creates the directory and seeds the counter from the highest existing
 * name; addElement writes the next name, getFirstCommand returns the lowest and removeElement
 * deletes by name, so files are taken oldest first.
 */
using System;
using System.IO;
using System.Threading;
using Engine.FileSystem;
using UnityEngine;

namespace Purchases.Validators
{
	public class ValidationQueue : IValidationQueue
	{
		string _baseDirectory;
		readonly IFileSystem _fileSystem;
		int _freeCommandIndex = -1;

		public ValidationQueue (string baseDirectory, IFileSystem fileSystem)
		{
			// A null or empty directory falls back to a "vlq" folder under Unity's temporary cache
			// path.
			if(string.IsNullOrEmpty(baseDirectory))
			{
				baseDirectory = Path.Combine(Application.temporaryCachePath, "vlq/");
			}
			_baseDirectory = baseDirectory;
			_fileSystem = fileSystem;
		}

		public void init ()
		{
			// Runs once: after the counter is seeded, later calls return at once.
			if(_freeCommandIndex >= 0)
				return;
			
			checkDirectory();
			string lastCommand = getLastCommand();
			if(string.IsNullOrEmpty(lastCommand))
				lastCommand = "0";
			// With files 0003 and 0007 the counter starts at 7 and the next addElement writes
			// 0008; an empty directory starts at 0, so the first file is 0001.
			_freeCommandIndex = int.Parse(lastCommand);
		}

		public void removeElement (string fileName)
		{
			_fileSystem.deleteFile(Path.Combine(_baseDirectory, fileName));
		}

		public void addElement (string content)
		{
			// The increment happens before writing, so without init the counter goes from -1 to 0
			// and the first name is 0000.
			int index = Interlocked.Increment(ref _freeCommandIndex);
			string fileName = index.ToString("0000");
			_fileSystem.writeAllText(Path.Combine(_baseDirectory, fileName), content);
		}

		public string getCommandContent (string fileName)
		{
			return _fileSystem.readAllText(Path.Combine(_baseDirectory, fileName));
		}
		
		public string getFirstCommand ()
		{
			string firstCmd = string.Empty;
			string[] files = _fileSystem.getFiles(_baseDirectory, "*");
			for(int i = 0; i < files.Length; i++)
			{
				string fileName = Path.GetFileName(files[i]);
				if(string.IsNullOrEmpty(firstCmd))
				{
					firstCmd = fileName;
				}
				else
				{
					// Names are compared as strings; padding to four digits makes this match
					// numeric order for counters up to 9999.
					if(firstCmd.CompareTo(fileName) > 0)
						firstCmd = fileName;
				}
			}
			// Returns an empty string when the directory holds no files.
			return firstCmd;
		}
		
		public string getLastCommand ()
		{
			string lastCmd = string.Empty;
			string[] files = _fileSystem.getFiles(_baseDirectory, "*");
			for(int i = 0; i < files.Length; i++)
			{
				string fileName = Path.GetFileName(files[i]);
				if(string.IsNullOrEmpty(lastCmd))
				{
					lastCmd = fileName;
				}
				else
				{
					if(lastCmd.CompareTo(fileName) < 0)
						lastCmd = fileName;
				}
			}
			return lastCmd;
		}

		void checkDirectory ()
		{
			if(!_fileSystem.directoryExists(_baseDirectory))
			{
				_fileSystem.createDirectory(_baseDirectory);
			}
		}
	}
}
