/*
 * Import contract that maps DataRow input onto a model type. It supplies fields and columns,
 * parses each row into an object and validates it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface ISwiftImport
    {
        Type ModelType { get; }
        PresenterBase Presenter { get; }
        SwiftImportConfig Config { get; set; }
        SwiftImportDataSource Source { get; set; }
        FunctionResponse Validate(Object entit);
        List<ImportDataField> GetFields();
        ObservableCollection<Column> GetColumns();
        /// <summary>
        /// isNew is an out flag, so every implementation must set it to tell the caller whether the
        /// object is new.
        /// </summary>
        Object Parse(DataRow tableRow, out bool isNew);
        Boolean ShowMessages { get; }
    }
}
