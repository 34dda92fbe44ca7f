/*
 * Reads gzip-compressed text files line by line and passes each non-empty line to every rewriter,
 * in collection order. For each file the rewriters get BeginUsing first, and in finally they get
 * EndUsing and then PostExecutionActions, so each file yields one begin/end cycle even when it is
 * skipped or fails. The second entry point can first rewrite name~value items through a name cache
 * that is shared by all calls. The counter sums the lines of all files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

using EllaVanLib;
using LogonReporter;
using System.Diagnostics;
using EventFilesProcessing = LogonReporter.EventFilesProcessing;

/// <summary>
/// Reads the collected event files and passes each record to the report rewriters.
/// </summary>
static class LogFileProcessor
{
	/// <summary>
	/// Maps each raw value to its resolved form, or to itself when resolution failed, so no value
	/// is resolved twice during the process.
	/// </summary>
	private static Hashtable ResolvedNames = new Hashtable();

	private static void BeginUsing( IEnumerable<EventFilesProcessing.EventRewriter> col, string path )
	{
		foreach ( EventFilesProcessing.EventRewriter rewriter in col )
		{
			rewriter.BeginUsing( path );
		}
	}

	private static void EndUsing( IEnumerable<EventFilesProcessing.EventRewriter> col )
	{
		foreach ( EventFilesProcessing.EventRewriter rewriter in col )
		{
			rewriter.EndUsing();
		}
	}

	private static void PostExecutionActions( IEnumerable<EventFilesProcessing.EventRewriter> col )
	{
		foreach ( EventFilesProcessing.EventRewriter rewriter in col )
		{
			rewriter.PostExecutionActions();
		}
	}

	public static void ProcessFiles( IEnumerable<string> files, ICollection<EventFilesProcessing.EventRewriter> rewriters )
	{
		int counter = 0;

		try
		{
			foreach ( string file in files )
			{
				try
				{
					// BeginUsing runs before the existence check, and continue still passes
					// through finally. A null or missing path therefore still gets its EndUsing
					// and PostExecutionActions calls.
					BeginUsing( rewriters, file );
					if ( String.IsNullOrEmpty( file ) || !File.Exists( file ) )
					{
						continue;
					}

					// A file that is not valid gzip throws here; the catch below logs the error
					// and processing moves on to the next file.
					using ( FileStream fs = new FileStream( file, FileMode.Open, FileAccess.Read ) )
					{
						using ( GZipInputStream zip = new GZipInputStream( fs ) )
						{
							using ( StreamReader sr = new StreamReader( zip ) )
							{
								while ( !sr.EndOfStream )
								{
									string currentLine = sr.ReadLine();
									// Empty lines are counted too, although no rewriter sees them.
									counter++;

									if ( !String.IsNullOrEmpty( currentLine ) )
									{
										foreach ( EventFilesProcessing.EventRewriter rewriter in rewriters )
										{
											rewriter.ProcessEventRecord( currentLine );
										}
									}
								}
							}
						}
					}
				}
				catch ( System.Exception eX )
				{
					Trace.TraceError( eX.ToString() );
				}
				finally
				{
					EndUsing( rewriters );
					PostExecutionActions( rewriters );
				}
			}

		}
		catch ( System.Exception eX )
		{
			// This catch handles errors raised outside the per-file handler, such as those from
			// the finally calls, and they end the whole run.
			Trace.TraceError( Strings.ProcessFilesError, eX.ToString() );
		}

		Trace.TraceInformation( Strings.CountOfLinesProcessed, counter );
	}

	public static void ProcessFilesWithNameResolution( List<string> files, List<EventFilesProcessing.EventRewriter> rewriters, bool resolveIP )
	{
		int counter = 0;

		try
		{
			foreach ( string file in files )
			{
				try
				{
					BeginUsing( rewriters, file );
					if ( String.IsNullOrEmpty( file ) || !File.Exists( file ) )
					{
						continue;
					}

					using ( FileStream fs = new FileStream( file, FileMode.Open, FileAccess.Read ) )
					{
						using ( GZipInputStream zip = new GZipInputStream( fs ) )
						{
							using ( StreamReader sr = new StreamReader( zip ) )
							{
								while ( !sr.EndOfStream )
								{
									string currentLine = sr.ReadLine();
									counter++;

									if ( !String.IsNullOrEmpty( currentLine ) )
									{
										if ( resolveIP )
										{
											// The line is rewritten before any rewriter sees it,
											// so every rewriter gets the same text.
											ResolveIPinString( ref currentLine );
										}
										foreach ( EventFilesProcessing.EventRewriter rewriter in rewriters )
										{
											rewriter.ProcessEventRecord( currentLine );
										}
									}
								}
							}
						}
					}
				}
				catch ( System.Exception eX )
				{
					Trace.TraceError( eX.ToString() );
				}
				finally
				{
					EndUsing( rewriters );
					PostExecutionActions( rewriters );
				}
			}

		}
		catch ( System.Exception eX )
		{
			Trace.TraceError( Strings.ProcessFilesError, eX.ToString() );
		}

		Trace.TraceInformation( Strings.CountOfLinesProcessed, counter );
	}


	/// <summary>
	/// Splits the line on '#' and, in each item of the form name~value, replaces the value with its
	/// cached or resolved form. For example, "a~x#b" becomes "a~" plus the result for x, then "#b".
	/// </summary>
	static void ResolveIPinString( ref string aStr )
	{
		if ( String.IsNullOrEmpty( aStr ) )
		{
			return;
		}

		StringBuilder stringBuilder = new StringBuilder( aStr.Length );
		string[] items = aStr.Split( new char[] { '#' } );

		foreach ( string item in items )
		{
			string[] parts = item.Split( new char[] { '~' } );

			// Items without exactly one '~', such as the padded ISnn strings, are kept as they are.
			if ( parts.Length == 2 )
			{
				stringBuilder.Append( parts[0] );
				stringBuilder.Append( '~' );

				if ( !ResolvedNames.Contains( parts[1] ) )
				{
					string strResolvedIP;

					// On failure the original value is cached, so later lines keep it unchanged
					// without another lookup.
					if ( AD_Utils.ResolveIP( parts[1], out strResolvedIP ) )
					{
						ResolvedNames[parts[1]] = strResolvedIP;
						stringBuilder.Append( strResolvedIP );
					}
					else
					{
						ResolvedNames[parts[1]] = parts[1];
						stringBuilder.Append( parts[1] );
					}
				}
				else
				{
					stringBuilder.Append( ResolvedNames[parts[1]].ToString() );
				}
			}
			else
			{
				stringBuilder.Append( item );
			}

			// A '#' follows every item; the one after the last item is dropped below, so the
			// separators are those of the input.
			stringBuilder.Append( '#' );
		}

		// Because aStr is non-empty, at least one '#' was appended, so Length - 1 is never
		// negative.
		aStr = stringBuilder.ToString( 0, stringBuilder.Length - 1 );
	}
}
