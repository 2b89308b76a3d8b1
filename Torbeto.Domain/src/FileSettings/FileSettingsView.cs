/*
 * Projection of FileSettings with identity, version, file name, company names and code, task,
 * year, file number, status and licence fields. It leaves out the source server, source user and
 * times, and all calculation fields.
 */
using System;

namespace Torbeto.Domain.FileSettings
{
	public class FileSettingsView
	{
		public int Id
		{
			get;
			set;
		}

		public string Version
		{
			get;
			set;
		}

		public string FileName
		{
			get;
			set;
		}

		public string AdtCmpName
		{
			get;
			set;
		}

		public string AdtCmpCode
		{
			get;
			set;
		}

		public string Task
		{
			get;
			set;
		}

		public decimal? Year
		{
			get;
			set;
		}

		public string FileNo
		{
			get;
			set;
		}

		public int Status
		{
			get;
			set;
		}

		public string LicenceNo
		{
			get;
			set;
		}

		public DateTime? DateOfIssue
		{
			get;
			set;
		}

		public DateTime? ValidUntil
		{
			get;
			set;
		}

		public string Licence
		{
			get;
			set;
		}

		public string ClnCmpName
		{
			get;
			set;
		}

		public FileSettingsView()
		{
		}
	}
}
