/*
 * Builds the complete sequence of database initializer steps for a MySqlDA instance, in the order
 * the steps are meant to run. Each entry is a DatabaseInitializerBase subclass constructed with
 * the current MySqlDA, so every step shares that instance's state. One step also receives the
 * _demoData field. The method never sorts the list, so the order of the Add calls is the only
 * ordering it supplies.
 */
using System.Collections.Generic;
using RalnoRa.Data.MySqlInitialization;
using MySqlConnector;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        /// <summary>
        /// Método que retorna a lista dos inicializadores da BD ordenados
        /// </summary>
        /// <returns>Retorna a lstas de inicializadores da BD ordenados por versão</returns>
        public List<DatabaseInitializerBase> GetInitList()
        {
            // Returns the upgrade steps in the order they are meant to run. The capacity of 143
            // only sizes the list in advance and does not limit it.
            List<DatabaseInitializerBase> dbsInitList = new List<DatabaseInitializerBase>(143);

            #region First versions

            // List position sets the run order, so a new step goes after the last one and the
            // existing steps are never reordered.
            dbsInitList.Add(new MySqlInitFirstVersion1(this));
            // Each constructor receives this MySqlDA, which ties the step to the instance that
            // called GetInitList rather than to a separately created connection object.
            dbsInitList.Add(new MySqlInitFirstVersion2(this));
            // This step is the only one given _demoData, so its output depends on that flag.
            dbsInitList.Add(new MySqlInitFirstVersion3(this, _demoData));
            // From here through FirstVersion14 the numeric suffix rises by one per entry, matching
            // list position, but the returned list follows only the Add order, never the suffix.
            dbsInitList.Add(new MySqlInitFirstVersion4(this));
            dbsInitList.Add(new MySqlInitFirstVersion5(this));
            dbsInitList.Add(new MySqlInitFirstVersion6(this));
            dbsInitList.Add(new MySqlInitFirstVersion7(this));
            dbsInitList.Add(new MySqlInitFirstVersion8(this));
            dbsInitList.Add(new MySqlInitFirstVersion9(this));
            dbsInitList.Add(new MySqlInitFirstVersion10(this));
            dbsInitList.Add(new MySqlInitFirstVersion11(this));
            dbsInitList.Add(new MySqlInitFirstVersion12(this));
            dbsInitList.Add(new MySqlInitFirstVersion13(this));
            // FirstVersion14 closes the first group. Its 14 entries occupy list positions 0 to 13,
            // so the first dated step below lands at index 14.
            dbsInitList.Add(new MySqlInitFirstVersion14(this));

            #endregion

            #region v2017 to v2023
            // The dated steps follow the first-version group. Their suffixes increase down the
            // list but skip values, for example 201740 is followed by 201743, so a step's index
            // cannot be computed from its suffix.
            dbsInitList.Add(new MySqlInit201740(this));
            dbsInitList.Add(new MySqlInit201743(this));
            dbsInitList.Add(new MySqlInit201744(this));
            dbsInitList.Add(new MySqlInit201745(this));
            dbsInitList.Add(new MySqlInit201747(this));
            dbsInitList.Add(new MySqlInit201748(this));
            dbsInitList.Add(new MySqlInit201749(this));
            dbsInitList.Add(new MySqlInit201750(this));
            dbsInitList.Add(new MySqlInit201751(this));
            dbsInitList.Add(new MySqlInit201752(this));
            dbsInitList.Add(new MySqlInit201757(this));
            dbsInitList.Add(new MySqlInit201758(this));
            dbsInitList.Add(new MySqlInit201759(this));
            dbsInitList.Add(new MySqlInit201760(this));
            dbsInitList.Add(new MySqlInit201761(this));
            // Ascending suffix order carries across group boundaries, as from 201761 to 201826. A
            // step added out of that order would still run at its list position, not at its
            // suffix's place.
            dbsInitList.Add(new MySqlInit201826(this));
            dbsInitList.Add(new MySqlInit201827(this));
            dbsInitList.Add(new MySqlInit201828(this));
            dbsInitList.Add(new MySqlInit201829(this));
            dbsInitList.Add(new MySqlInit201830(this));
            dbsInitList.Add(new MySqlInit201831(this));
            dbsInitList.Add(new MySqlInit201832(this));
            dbsInitList.Add(new MySqlInit201833(this));
            dbsInitList.Add(new MySqlInit201834(this));
            dbsInitList.Add(new MySqlInit201835(this));
            dbsInitList.Add(new MySqlInit201836(this));
            dbsInitList.Add(new MySqlInit201837(this));
            dbsInitList.Add(new MySqlInit201838(this));
            dbsInitList.Add(new MySqlInit201840(this));
            dbsInitList.Add(new MySqlInit201841(this));
            dbsInitList.Add(new MySqlInit201842(this));
            dbsInitList.Add(new MySqlInit201843(this));
            dbsInitList.Add(new MySqlInit201844(this));
            dbsInitList.Add(new MySqlInit201845(this));
            dbsInitList.Add(new MySqlInit201846(this));
            dbsInitList.Add(new MySqlInit201847(this));
            dbsInitList.Add(new MySqlInit201848(this));
            dbsInitList.Add(new MySqlInit201849(this));
            dbsInitList.Add(new MySqlInit201851(this));
            dbsInitList.Add(new MySqlInit201852(this));
            dbsInitList.Add(new MySqlInit201853(this));
            dbsInitList.Add(new MySqlInit201902(this));
            dbsInitList.Add(new MySqlInit201903(this));
            dbsInitList.Add(new MySqlInit201904(this));
            dbsInitList.Add(new MySqlInit201906(this));
            dbsInitList.Add(new MySqlInit201908(this));
            dbsInitList.Add(new MySqlInit201909(this));
            dbsInitList.Add(new MySqlInit201915(this));
            dbsInitList.Add(new MySqlInit201916(this));
            dbsInitList.Add(new MySqlInit201917(this));
            dbsInitList.Add(new MySqlInit201919(this));
            dbsInitList.Add(new MySqlInit201920(this));
            // The method applies no filtering or version check, so these entries, like all others,
            // are constructed on every call and the returned list always contains every step.
            dbsInitList.Add(new MySqlInit202002(this));
            dbsInitList.Add(new MySqlInit202003(this));
            dbsInitList.Add(new MySqlInit202005(this));
            dbsInitList.Add(new MySqlInit202006(this));
            dbsInitList.Add(new MySqlInit202007(this));
            dbsInitList.Add(new MySqlInit202010(this));
            dbsInitList.Add(new MySqlInit202012(this));
            dbsInitList.Add(new MySqlInit202013(this));
            dbsInitList.Add(new MySqlInit202014(this));
            dbsInitList.Add(new MySqlInit202015(this));
            dbsInitList.Add(new MySqlInit202016(this));
            dbsInitList.Add(new MySqlInit202017(this));
            dbsInitList.Add(new MySqlInit202018(this));
            dbsInitList.Add(new MySqlInit202019(this));
            dbsInitList.Add(new MySqlInit202020(this));
            dbsInitList.Add(new MySqlInit202022(this));
            dbsInitList.Add(new MySqlInit202024(this));
            dbsInitList.Add(new MySqlInit202026(this));
            dbsInitList.Add(new MySqlInit202027(this));
            dbsInitList.Add(new MySqlInit202101(this));
            dbsInitList.Add(new MySqlInit202102(this));
            dbsInitList.Add(new MySqlInit202104(this));
            dbsInitList.Add(new MySqlInit202105(this));
            dbsInitList.Add(new MySqlInit202106(this));
            // This is the last of the 77 entries in this region, which brings the total to 91
            // before the 2024 group.
            dbsInitList.Add(new MySqlInit202118(this));

            #endregion

            #region 2024

            // Append new steps here, after the last 2024 entry, so that they run after every
            // earlier step.
            dbsInitList.Add(new MySqlInit202401(this));
            // With this entry the list holds 93 items, below the initial capacity of 143, so no
            // resize occurs while it is filled. Up to 50 more steps would still fit without
            // growing the list.
            dbsInitList.Add(new MySqlInit202402(this));
            #endregion

            // Every call builds a new list of new initializer objects, each bound to this MySqlDA
            // instance.
            return dbsInitList;
        }
    }
}
