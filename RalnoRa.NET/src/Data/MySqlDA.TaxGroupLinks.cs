namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        #region TaxGroupLinks
        /// <summary>
        /// Inserts one link for each tax group whose (TaxCodeKeyId, TaxTypeKeyId) pair has no link
        /// row yet, as SqliteDA does; running it again adds nothing for pairs already linked.
        /// </summary>
        public void XConfigTaxGroupMakeLinks()
        {
            string sql = @"
                insert into XConfigTaxesLinks (TaxCodeKeyId, TaxTypeKeyId)    
                select
                    XConfigTaxesGroups.TaxCodeKeyId,
                    XConfigTaxesGroups.TaxTypeKeyId
                    from XConfigTaxesGroups
                    left join XConfigTaxesLinks on
                        XConfigTaxesGroups.TaxCodeKeyId = XConfigTaxesLinks.TaxCodeKeyId and
                        XConfigTaxesGroups.TaxTypeKeyId = XConfigTaxesLinks.TaxTypeKeyId 
                    where
                        XConfigTaxesLinks.Id is null
                    order by
                        XConfigTaxesGroups.TaxId
                    ;";
            ExecuteCommand(sql);
        }
        #endregion TaxGroupLinks
    }
}
