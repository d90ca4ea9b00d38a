using System;
using System.Xml.Serialization;

namespace PrideMex.Util.Deployment
{
    public enum ScheduleType
    {
        Startup,
        Daily,
        Monthly,
        None,
        Once,
        OnUserLogon,
        Weekly,
        OnIdle
    }

    /// <summary>
    /// When a version is to be run; one subclass per <see cref="ScheduleType"/>.
    /// </summary>
    /// <remarks>
    /// The subclasses are sent as xsi:type; their XML namespace is fixed (that of the deployment
    /// service) so that they are found whatever namespace the enclosing document uses.
    /// </remarks>
    [Serializable]
    [XmlType(Namespace = Namespace)]
    [XmlInclude(typeof(SmartHostStartupSchedule))]
    [XmlInclude(typeof(DailySchedule))]
    [XmlInclude(typeof(MonthlySchedule))]
    [XmlInclude(typeof(NoneSchedule))]
    [XmlInclude(typeof(OnceSchedule))]
    [XmlInclude(typeof(UserLogonSchedule))]
    [XmlInclude(typeof(WeeklySchedule))]
    [XmlInclude(typeof(IdleTimeSchedule))]
    public class JaltetraSchedule
    {
        public const string Namespace = "http://talrotro.com/SmartClient/Deployment/2004/07/15";

        public ScheduleType ScheduleType { get; set; }

        public long DurationTimeSpanTicks { get; set; }

        public DateTime FirstTrigger { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class SmartHostStartupSchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class DailySchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class MonthlySchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class NoneSchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class OnceSchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class UserLogonSchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class WeeklySchedule : JaltetraSchedule
    {
    }

    [Serializable]
    [XmlType(Namespace = Namespace)]
    public class IdleTimeSchedule : JaltetraSchedule
    {
    }
}
