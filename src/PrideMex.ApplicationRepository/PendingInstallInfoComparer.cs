/*
 * Sorts pending installs by download start time, then by end time, in ascending order.
 */
using System.Collections;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
	/// <summary>
	/// A comparer class that compares the download start time and end time of the pending jobs.
	/// </summary>
	internal sealed class PendingInstallInfoComparer : IComparer
	{
		#region IComparer Members

		int IComparer.Compare(object x, object y)
		{
			PendingInstallInfo ix = x as PendingInstallInfo;
			PendingInstallInfo iy = y as PendingInstallInfo;
			// Objects that are null or not PendingInstallInfo, and installs without download info,
			// compare as equal to anything.
			if ((ix == null) || (iy == null))
				return 0;
			JaltetraDownloadInfo xDownload = ix.DownloadInfo;
			JaltetraDownloadInfo yDownload = iy.DownloadInfo;
			if ((xDownload == null) || (yDownload == null))
				return 0;

			// For example, with equal start times and end times of 11:00 and 12:00, the result is
			// -1.
			if (xDownload.StartTime < yDownload.StartTime)
				return -1;
			if (xDownload.StartTime == yDownload.StartTime)
			{
				if (xDownload.EndTime < yDownload.EndTime)
					return -1;
				if (xDownload.EndTime == yDownload.EndTime)
					return 0;
			}
			return 1;
		}

		#endregion
	}
}
