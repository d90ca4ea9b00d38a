/*
 * Provides an IInstallationProgress that ignores every notification, shared through a single
 * static instance for callers that need a progress sink but do not track progress.
 */
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
	public class IgnoreProgress : IInstallationProgress
	{
        public static IgnoreProgress Instance
        {
            get
            {
                return _instance;
            }
        }
		public void Started()
		{
		}

        /// <summary>
        /// Completed and Failed are virtual, so a derived class can react to just those two events.
        /// </summary>
        public virtual void Completed()
        {
        }

		public virtual void Failed()
        {
        }

		public bool FireAppOnProgressStart
		{
			set
			{
			}
		}

		private static readonly IgnoreProgress _instance = new IgnoreProgress();
	}
}
