namespace ZalleTo
{
    // CHEM ELEMENT DTO
    public class ChemElement //used with Newtonsoft deserializer, data passed from Xaml through the IElement interface
    {
        public int atomicNumber { get; set; }
        public string symbol { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Kept as a string, so no number parsing is done on it.
        /// </summary>
        public string atomicMass { get; set; }

        public ChemElement() { }
    }
}
