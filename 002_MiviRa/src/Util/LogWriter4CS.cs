/*
 * Wraps one FileStream opened with the caller's mode, access and share flags, forwarding writes
 * and flushes and closing it on Dispose.
 */
using System;
using System.IO;

public class FileStreamWriter : IDisposable
{
	readonly FileStream _LogFileStream = null;

	public FileStreamWriter(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
	{
		_LogFileStream
		= new System.IO.FileStream(filePath, fileMode, fileAccess, fileShare);
	}

	public FileStream Stream { get { return _LogFileStream; } }

	/// <summary>
	/// Written bytes may stay buffered until Flush or Dispose.
	/// </summary>
	public void Write(byte[] array, int offset, int count)
	{
		Stream.Write(array, offset, count);
	}
	public void Flush()
	{
		Stream.Flush();
	}

	public void Dispose() { Stream.Dispose(); }

	~FileStreamWriter() { }
}
