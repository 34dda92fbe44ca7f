/*
 * Combines per-computer, per-log event dump files in a repository into one compressed archive per
 * group and returns the archives' paths. Archive walks each computer subfolder, groups its .txt
 * files by category and sorts them by time. It drops files up to and including the one recorded in
 * lastFiles, then passes the rest to MergeFiles. MergeFiles unpacks each file into one text file,
 * packs that file, and deletes the sources once the pack exists.
 */
namespace LogonReporter
{
	#region References
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using CollectEngineLib;
	using RepositoryLib;
	using NetWrixLib;
	#endregion

	public class SmallDumpsArchiver
	{
		public static List<string> Archive(string repositoryPath, List<string> lastFiles)
		{
			Trace.TraceInformation("Archive({0} )", repositoryPath);

			List<string> result = new List<string>();

			if (!Directory.Exists(repositoryPath))
			{
				Trace.TraceWarning("Directory {0} not exist", repositoryPath);
				return result;
			}

			// Each path in lastFiles is parsed once so it can be matched by computer and category
			// below.
			List<EventFileInfo> lastFilesInfo = new List<EventFileInfo>(lastFiles.Count);
			foreach (string lastFile in lastFiles)
			{
				lastFilesInfo.Add(new EventFileInfo(lastFile));
			}

			string[] dirs = Directory.GetDirectories(repositoryPath);
			foreach (string dir in dirs)
			{
				// The folder name after the last backslash is upper-cased, and the computer name
				// is too when compared, so the match ignores case.
				string folderName = dir.Substring(dir.LastIndexOf('\\') + 1).ToUpperInvariant();

				#region load all files in directory in dictionary by short logname
				string[] files = Directory.GetFiles(dir, "*.txt", SearchOption.TopDirectoryOnly);

				Dictionary<string, List<EventFileInfo>> filenames = new Dictionary<string, List<EventFileInfo>>();
				foreach (string file in files)
				{
					EventFileInfo item = new EventFileInfo(file);
					if (!filenames.ContainsKey(item.Category))
					{
						filenames.Add(item.Category, new List<EventFileInfo>());
					}

					filenames[item.Category].Add(item);
				}
				#endregion

				foreach (KeyValuePair<string, List<EventFileInfo>> item in filenames)
				{
					// Sorting puts the oldest file first, so the removal below and the merged
					// file's name follow time order.
					item.Value.Sort(new EventFileInfo.EventFileTimeComparer());

					#region prepare last files
					EventFileInfo lastFile = lastFilesInfo.Find(
						delegate(EventFileInfo info)
						{
							return info.Computer.ToUpperInvariant() == folderName && info.Category == item.Key;
						}
					);
					#endregion

					#region remove all before last processed file
					// If the recorded file isn't found among the current files, nothing is removed
					// and every file in the group is merged again.
					if (lastFile != null)
					{
						EventFileInfo processedFile = item.Value.Find(
							delegate(EventFileInfo file)
							{
								return file.EndTime == lastFile.EndTime
									&& file.StartTime == lastFile.StartTime
									&& file.FirstSequence == lastFile.FirstSequence
									&& file.LastSequence == lastFile.LastSequence;
							});

						if (processedFile != null)
						{
							// Removes the matched file and all older ones. Example: with files A,
							// B, C, D and the match at B (index 1), A and B go and C, D remain.
							item.Value.RemoveRange(0, item.Value.IndexOf(processedFile) + 1);
						}
					}
					#endregion

					string newFile = MergeFiles(item.Value);

					if (!string.IsNullOrEmpty(newFile))
                        result.Add(newFile);
				}
			}

			return result;
		}

		/// <summary>
		/// An empty group gives an empty string and a single file is returned unchanged; only two
		/// or more are repacked.
		/// </summary>
		private static string MergeFiles(IList<EventFileInfo> files)
		{
			if (files.Count < 1)
				return String.Empty;

			if (files.Count < 2)
				return files[0].FilePath;

			EventFileInfo from = files[0];
			EventFileInfo to = files[files.Count - 1];

			// The name spans the whole run. Example: files holding sequences 100–199 and 200–299
			// give a name from 100 at the first start time to 299 at the last end time.
			string packedFilename = EventFileInfo.FormatFileName(from.Computer.ToUpperInvariant(),
				from.Category,
				from.FirstSequence,
				from.StartTime,
				to.LastSequence,
				to.EndTime);

			packedFilename = Path.Combine(Path.GetDirectoryName(from.FilePath), packedFilename);
			
			string mergedFilename = packedFilename + ".txt";
			int totalEvents = 0;
			
			// The unpacked text goes beside the sources under the packed name plus .txt, and each
			// copied line adds one to the event count.
			using (StreamWriter writer = new StreamWriter(mergedFilename))
			{
				foreach (EventFileInfo item in files)
				{
					#region UnpackFile(item);
					CompressedFile file = new CompressedFile(item.FilePath);
					try
					{
						using (StreamReader reader = new StreamReader(file.BeginUsingWithSharpZipLib()))
						{
							while (!reader.EndOfStream)
							{
								string line = reader.ReadLine();
								writer.WriteLine(line);
								totalEvents++;
							}
						}
					}
					finally
					{
						file.StopUsing();
					}
					#endregion
				}
			}

			#region packfile packedFilename 2 filename
			IFileCompress compressor = new FileCompressClass();
			compressor.PackFile(mergedFilename, packedFilename);

			File.Delete(mergedFilename);

			// Sources are removed only once the packed archive exists, so their events are not
			// lost if packing fails.
			if (File.Exists(packedFilename))
			{
				foreach (EventFileInfo item in files)
				{
					File.Delete(item.FilePath);
				}
			}

			Trace.TraceInformation(String.Format("New archive file created. {0}({1}) Events = {2} Source files = {3}", from.Computer, from.Category, totalEvents, files.Count));
			#endregion

			// A pack that wrote no archive gives no file; the source files are still in place.
			return File.Exists(packedFilename) ? packedFilename : String.Empty;
		}
	}
}
