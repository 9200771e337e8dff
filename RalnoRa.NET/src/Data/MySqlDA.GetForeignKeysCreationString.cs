/*
 * Builds one batch of MySQL ALTER TABLE statements that bring foreign keys into the expected
 * shape. For each constraint it asks ConstraintExists and appends an add statement when the key is
 * missing. For two keys it instead appends a drop statement when the key is present. The
 * statements are only joined together, each ending in a semicolon, and the caller runs the batch.
 * The checks run while the string is built, so the result reflects the schema at that moment.
 */
using System;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        /// <summary>
        /// Obtemos as foreign keys a criar na base de dados
        /// </summary>
        /// <returns></returns>
        public string GetForeignKeysCreationString()
        {
            // Statements are appended in source order, so they appear in the batch in the same
            // order as the checks below.
            string createForeignKeys = string.Empty;

            /*ReceiptHeaders*/
            if (!ConstraintExists("ReceiptsHeaders", "FK_ReceiptsHeaders_DocumentType"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsHeaders add constraint FK_ReceiptsHeaders_DocumentType foreign key (DocumentTypeId) references XConfigDocumentsTypes(Id) on delete cascade;";

            // Like the document-type key above, on delete cascade means deleting a series row also
            // deletes the receipt headers that reference it.
            if (!ConstraintExists("ReceiptsHeaders", "FK_ReceiptsHeaders_Serie"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsHeaders add constraint FK_ReceiptsHeaders_Serie foreign key (SerieId) references XConfigDocumentsSeries(Id) on delete cascade;";

            // Without an on delete clause, MySQL refuses to delete a user still referenced as
            // CreationUserId. The same holds for the currency keys that follow.
            if (!ConstraintExists("ReceiptsHeaders", "FK_ReceiptsHeaders_User"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsHeaders add constraint FK_ReceiptsHeaders_User foreign key (CreationUserId) references Users(Id);";

            if (!ConstraintExists("ReceiptsHeaders", "FK_ReceiptsHeaders_Currency"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsHeaders add constraint FK_ReceiptsHeaders_Currency foreign key (CurrencyId) references XConfigCurrency(Id);";

            /*ReceiptBodys*/
            if (ConstraintExists("ReceiptsBodys", "FK_ReceiptsBodys_ReceiptHeader"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsBodys drop foreign key FK_ReceiptsBodys_ReceiptHeader;";

            // Just above, the ReceiptsBodys-to-header key is dropped when found rather than added.
            // After the batch runs, that constraint no longer links body rows to headers.
            if (!ConstraintExists("ReceiptsBodys", "FK_ReceiptsBodys_Currency"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsBodys add constraint FK_ReceiptsBodys_Currency foreign key (CurrencyId) references XConfigCurrency(Id);";
           

            /*ReceiptPaymentDetails*/
            if (!ConstraintExists("ReceiptsPaymentDetails", "FK_ReceiptsPaymentDetails_PaymentType"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsPaymentDetails add constraint FK_ReceiptsPaymentDetails_PaymentType foreign key (PaymentTypeId) references XConfigPaymentTypes(Id);";

            /*ItemsComplements*/
            if (!ConstraintExists("ItemsComplements", "FK_ItemsComplements_Items"))
                createForeignKeys = createForeignKeys + "alter table ItemsComplements add constraint FK_ItemsComplements_Items foreign key (ItemKeyId) references Items(KeyId) on delete cascade;";

            /*ItemsGroupsComplements*/
            if (!ConstraintExists("ItemsGroupsComplements", "FK_ItemsGroupsComplements_ItemsGroups"))
                createForeignKeys = createForeignKeys + "alter table ItemsGroupsComplements add constraint FK_ItemsGroupsComplements_ItemsGroups foreign key (GroupId) references ItemsGroups(Id) on delete cascade;";

            /*ReceiptTaxDetails*/
            if (ConstraintExists("ReceiptsTaxDetails", "FK_ReceiptsTaxDetails_ReceiptBody"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsTaxDetails drop foreign key FK_ReceiptsTaxDetails_ReceiptBody;";

            // Despite its name, this constraint ties TaxId to XConfigTaxes(Id). Just above, the
            // tax-details-to-body key is dropped when present, as with ReceiptsBodys.
            if (!ConstraintExists("ReceiptsTaxDetails", "FK_ReceiptsTaxDetails_PaymentType"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsTaxDetails add constraint FK_ReceiptsTaxDetails_PaymentType foreign key (TaxId) references XConfigTaxes(Id);";

            if (!ConstraintExists("ReceiptsTaxDetails", "FK_ReceiptsTaxDetails_Currency"))
                createForeignKeys = createForeignKeys + "alter table ReceiptsTaxDetails add constraint FK_ReceiptsTaxDetails_Currency foreign key (CurrencyId) references XConfigCurrency(Id);";
         

            // MySQL rejects adding a foreign key when existing rows hold values with no match in
            // the referenced table, so this statement fails if any CountryId has no row in
            // XConfigCountries.
            if (!ConstraintExists("XConfigRegions", "FK_CountriesRegions"))
                createForeignKeys = createForeignKeys + "alter table XConfigRegions add constraint FK_CountriesRegions foreign key (CountryId) references XConfigCountries(Id);";

            if (!ConstraintExists("DynamicReportTypes", "FK_DynamicReportTypes_DynamicReport"))
                createForeignKeys = createForeignKeys + "alter table DynamicReportTypes add constraint FK_DynamicReportTypes_DynamicReport foreign key (Guid) references DynamicReport(Guid) on delete cascade;";

            // on update cascade also carries a changed Entities.KeyId into
            // EntitiesTypes.EntityKeyId. On delete, the type links of a deleted entity are removed
            // as well.
            if (!ConstraintExists("EntitiesTypes", "FK_EntityKeyId_Entities"))
                createForeignKeys = createForeignKeys + "alter table EntitiesTypes add constraint FK_EntityKeyId_Entities foreign key (EntityKeyId) references Entities(KeyId) on delete cascade on update cascade;";

            if (!ConstraintExists("EntitiesTypes", "FK_EntityTypeId_EntityTypes"))
                createForeignKeys = createForeignKeys + "alter table EntitiesTypes add constraint FK_EntityTypeId_EntityTypes foreign key (EntityTypeId) references EntityTypes(Id) on delete cascade on update cascade;";

            // Empty when every wanted key already exists and neither dropped key remains.
            return createForeignKeys;
        }
    }
}
