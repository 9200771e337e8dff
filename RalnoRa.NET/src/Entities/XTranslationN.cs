namespace RalnoRa.Entities
{
    /// <summary>
    /// Captions of the item-issue (newspaper and magazine returns) columns. They are literal texts,
    /// which DisplayNameLocalized shows as they are.
    /// </summary>
    public static class XTranslationN
    {
        public static class T
        {
            public const string ID = "ID";
            public const string IDCapa = "ID Capa";
            public const string SemanaEntrega = "Semana Entrega";
            public const string AnoEntrega = "Ano Entrega";
            public const string Quantidade = "Quantidade";
        }
    }
}
