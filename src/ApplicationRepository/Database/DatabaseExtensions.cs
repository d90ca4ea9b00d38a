/*
 * Answers bundle questions for an application looked up by app id: both helpers return false when
 * the app id matches no application, and otherwise consult the bundled versions recorded under
 * that application's prog id.
 */
using System.Linq;

namespace PrideMex.ApplicationDatabase
{
    public static class DatabaseExtensions
    {
        public static bool HasBundle(this IApplicationDatabase db, string appId)
        {
            PrideMex.Util.Deployment.JaltetraApplication app = db.FindApplicationByAppId(appId);
            return null != app && db.FindBundledVersions(app.ProgId).Any();
        }

        public static bool IsBundle(this IApplicationDatabase db, string appId, System.Version versionNumber)
        {
            PrideMex.Util.Deployment.JaltetraApplication app = db.FindApplicationByAppId(appId);
            if (null != app)
            {
                foreach (BundledVersion bv in db.FindBundledVersions(app.ProgId))
                {
                    // System.Version compares by value here, and every part counts, so 1.2 and
                    // 1.2.0 do not match.
                    if (bv.Version == versionNumber)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
