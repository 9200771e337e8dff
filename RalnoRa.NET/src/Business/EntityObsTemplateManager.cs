/*
 * Builds a table of placeholder tokens from the terminal, the logged-in employee, the board and
 * the session, and substitutes them into template strings. It also loads and saves three
 * observation templates for each terminal through the config provider, each keyed by a slot name
 * plus the terminal number. The token table is filled once in the constructor, so every
 * substitution made by one instance uses the values from that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data;
using RalnoRa.Framework;

namespace RalnoRa.Business
{
    public class EntityObsTemplateManager
    {
        private ConfigProvider configProvider;

        /// <summary>
        /// Maps each token to its replacement text; GetStringFromTemplate reads it.
        /// </summary>
        public Dictionary<string, string> VarsDictionary;

        public EntityObsTemplateManager()
        {
            configProvider = new ConfigProvider();
            // Token values are captured here, so a later change of employee, board or time needs a
            // new instance.
            InitializeDictionary();
        }

        //Salvar todos los EnvtityObs del terminal
        public bool SaveAll(EntityObsTemplate entityObs1, EntityObsTemplate entityObs2, EntityObsTemplate entityObs3)
        {
            try
            {
                if (entityObs1 != null)
                {
                    // The slot name and terminal form the key that GetAll reads back.
                    entityObs1.SetId("EntityObs1", IniFile.Terminal.ToString());
                    configProvider.Save(entityObs1);
                }
                if (entityObs2 != null)
                {
                    entityObs2.SetId("EntityObs2", IniFile.Terminal.ToString());
                    configProvider.Save(entityObs2);
                }
                if (entityObs3 != null)
                {
                    entityObs3.SetId("EntityObs3", IniFile.Terminal.ToString());
                    configProvider.Save(entityObs3);
                }

                configProvider.Save(entityObs1);
                configProvider.Save(entityObs2);
                configProvider.Save(entityObs3);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }

        private void InitializeDictionary()
        {
            VarsDictionary = new Dictionary<string, string>();

            VarsDictionary.Add("[$TERMINAL]", IniFile.Terminal.ToString());

            // Empleado que ha hecho login
            if (GlobalVars.GlobalEmployeeNumber > 0 && GlobalVars.GlobalListEmployee != null)
            {
                // This is reached only with a positive employee number and a loaded list;
                // otherwise both employee tokens are absent and stay as literal text in templates.
                VarsDictionary.Add("[$EMPLOYEENUMBER]", GlobalVars.GlobalEmployeeNumber.ToString());
                var employee = GlobalVars.GlobalListEmployee.FirstOrDefault(o => o.Id == GlobalVars.GlobalEmployeeNumber);

                // An employee number with no match in the list still yields the name token, as an
                // empty string.
                if (employee != null) VarsDictionary.Add("[$EMPLOYEENAME]", employee.Name);
                else VarsDictionary.Add("[$EMPLOYEENAME]", "");
               
               
            }

            VarsDictionary.Add("[$BOARDNUMBER]", GlobalVars.GlobalBoardNumber.ToString());
            VarsDictionary.Add("[$CHAIR]", GlobalVars.GlobalBoardNumber.ToString());

            if (GlobalVars.GlobalListBoardsBD != null)
            {


                var board = GlobalVars.GlobalListBoardsBD.FirstOrDefault(o => o.Id == GlobalVars.GlobalBoardNumber);

                // When no board matches, the board name tokens are not added and remain
                // unreplaced.
                if (board != null)
                {
                    VarsDictionary.Add("[$BOARDNAME]", board.Description);
                    VarsDictionary.Add("[$CHAIRNAME]", board.Description);
                }
            }

            // The date comes from the session configuration, while the time is the clock at
            // construction, in 24-hour form.
            VarsDictionary.Add("[$SESSIONDATE]", GlobalVars.GlobalXConfigBE.SessionDate.ToString("yyyy-MM-dd"));
            VarsDictionary.Add("[$SESSIONTIME]", DateTime.Now.ToString("HH:mm"));

            // These markers let a single stored line hold line breaks and tabs.
            VarsDictionary.Add("|BR|", "\n");
            VarsDictionary.Add("|TAB|", "\t");


        }

        //Carga las 3 plantillas desde Config
        public EntityObsTemplate[] GetAll()
        {
            // The result always has three slots; a slot stays null when its template is not found.
            EntityObsTemplate[] EntityObsTemplate = new EntityObsTemplate[3];
            EntityObsTemplate entityObsTemplate = null;
            try
            {

                entityObsTemplate = new EntityObsTemplate();
                entityObsTemplate.SetId("EntityObs1", IniFile.Terminal.ToString());
                // Only when Get returns true is this instance kept in slot 0.
                if (configProvider.Get(entityObsTemplate))
                {
                    EntityObsTemplate[0] = entityObsTemplate;
                }

                entityObsTemplate = new EntityObsTemplate();
                entityObsTemplate.SetId("EntityObs2", IniFile.Terminal.ToString());
                if (configProvider.Get(entityObsTemplate))
                {
                    EntityObsTemplate[1] = entityObsTemplate;
                }


                entityObsTemplate = new EntityObsTemplate();
                entityObsTemplate.SetId("EntityObs3", IniFile.Terminal.ToString());
                if (configProvider.Get(entityObsTemplate))
                {
                    EntityObsTemplate[2] = entityObsTemplate;
                }

                return EntityObsTemplate;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Each token is replaced everywhere, in dictionary order; for example, "Board
        /// [$BOARDNUMBER]|BR|" with board 4 gives "Board 4" followed by a newline.
        /// </summary>
        public string GetStringFromTemplate(string stringTemplate)
        {
            foreach (KeyValuePair<string, string> dicVar in VarsDictionary)
            {
                stringTemplate = stringTemplate.Replace(dicVar.Key, dicVar.Value);
            }

            return stringTemplate;
        }

    }
}
