namespace RalnoRa.GC.Widgets {
    /**
     * Document Series Data
     */
    public class DocumentSeriesData {

        /**
         * sales_percentage
         */
        public double sales_percentage { get; set; }

        /**
         * card_Count
         */
        public long card_Count { get; set; }

        /**
         * serie_description
         */
        public string serie_description { get; set; }

        /**
         * total
         */
        public decimal total { get; set; }

        /**
         * signedValue
         */
        public decimal signedValue { get; set; }

        /**
         * signed
         */
        public long signed { get; set; }

        /**
         * lockedValue
         */
        public decimal lockedValue { get; set; }

        /**
         * locked
         */
        public long locked { get; set; }

        /**
         * signedDisplay
         */
        public string signedDisplay { get; set; }

        /**
         * lockedDisplay
         */
        public string lockedDisplay { get; set; }
    }
}
