using System.Data.Common;

using Dapper;

using System.Security.Cryptography.X509Certificates;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Interfaz de clases de acceso a datos
    /// </summary>
    public partial interface ISqlDA
    {
        /// <summary>
        /// Hace un insert de una linea de un documento y asigna su identificador a la linea
        /// </summary>
        /// <param name="documentBody">Linea que se desea añadir</param>
        /// <param name="dataTable">Tabla origen</param>
        /// <returns>0</returns>
        int DocumentBodyInsert(DocumentBodyBE documentBody, string dataTable="DocumentBodies");
    }
}
