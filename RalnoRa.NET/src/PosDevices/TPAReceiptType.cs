namespace RalnoRa.PosDevices
{
    /// <summary>
    /// Quais so os tipos de recibos que existem para o TPA
    /// </summary>
	public enum TPAReceiptType
	{
        /// <summary>
        /// Recibo do Lojista
        /// </summary>
		Merchant = 0,
        /// <summary>
        /// Recibo de cliente
        /// </summary>
		Customer = 1,
	}
}
