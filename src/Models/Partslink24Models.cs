/*
 * Result shapes for a VIN lookup. They hold decoded vehicle fields, a list of three-column PR
 * records and an error text, plus a flag saying whether anything was found.
 */
using System.Collections.Generic;

namespace LandaDex.Models
{
    public class Partslink24VinResult
    {
        public string Vin { get; set; } = "";
        public string Modelo { get; set; } = "";
        public string DateOfProduction { get; set; } = "";
        public string Year { get; set; } = "";
        public string SalesType { get; set; } = "";
        public string EngineCode { get; set; } = "";
        public string TransmissionCode { get; set; } = "";
        public string Description { get; set; } = "";
        public string ResultStatus { get; set; } = "";
        public List<Partslink24PrRecord> PrRecords { get; set; } = new List<Partslink24PrRecord>();        public string Erro { get; set; } = "";

        /// <summary>
        /// True if the status is VEHICLE_IDENTIFIED, if a model or engine code is present, or if
        /// both a description and a VIN are present. A description without a VIN does not count.
        /// </summary>
        public bool TemDados =>
            ResultStatus == "VEHICLE_IDENTIFIED" ||
            !string.IsNullOrWhiteSpace(Modelo) ||
            !string.IsNullOrWhiteSpace(EngineCode) ||
            (!string.IsNullOrWhiteSpace(Description) && !string.IsNullOrWhiteSpace(Vin));
    }

    public class Partslink24PrRecord
    {
        public string Col1 { get; set; } = "";  // PR Code
        public string Col2 { get; set; } = "";  // Description
        public string Col3 { get; set; } = "";  // Texto Extra
    }
}
