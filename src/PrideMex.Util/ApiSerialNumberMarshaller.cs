using System;

namespace PrideMex.Util
{
    /// <summary>
    /// Hands the API serial number of the terminal to an AppDomain.
    /// </summary>
    public class ApiSerialNumberMarshaller
    {
        internal const string DomainDataName = "PrideMex.Util.ApiSerialNumber";

        private readonly int _serialNumber;

        public ApiSerialNumberMarshaller(int serialNumber)
        {
            _serialNumber = serialNumber;
        }

        public void MarshalToDomain(AppDomain domain)
        {
            domain.SetData(DomainDataName, _serialNumber);
        }
    }
}
