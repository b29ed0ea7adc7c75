namespace ZalleTo
{
    // MATRIX DTO
    public sealed class MatrixKey //houses button "id" from kb, "rows" and "cols" are populated to give the keyid prefix which is concat'ed with "r" and "c"
    {
        public string id { get; set; }
        /// <summary>
        /// Matrix size; the key id is the prefix, with "r" and "c" plus these values appended.
        /// </summary>
        public int row { get; set; }
        public int col { get; set; }

        public MatrixKey() { }
    }

    // TRIG KB
    public sealed class TrigKey //houses button "id" from kb, "name" is the concat therof
    {
        public string id { get; set; }
        public string name { get; set; }
        public TrigKey() { }
    }

    // CHEM ELEMENTS KB
    public sealed class ElementKey //houses button "id" from kb, "symbol" is the concat therof
    {
        public string id { get; set; }
        public string symbol { get; set; }
        public ElementKey() { }
    }
}
