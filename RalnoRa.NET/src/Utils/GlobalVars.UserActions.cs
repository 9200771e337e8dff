/*
 * Loads process-wide lookup data into the static fields of GlobalVars and exposes shared state
 * through static properties. The data loaded here includes per-user task permissions, the tree of
 * user actions that permissions are set against, item attribute definitions merged into the cached
 * items, attribute prices, batch and serial number types, and contract and composite details
 * grouped by item key. The properties cover the employee switch that replaces
 * SystemSettings.CurrentUser, cache switches, a lazily loaded delivery config, the MB reference
 * service lookup and a one-shot global price handoff. LoadItemAttributes and the items cache must
 * be filled before LoadItemAttributeValues and LoadItemAttributePrices, which skip all work while
 * either is null. Those two only append to the items they touch, so calling them again adds the
 * same entries a second time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;

using RalnoRa.Utils.Localization;
using RalnoRa.Plugins;
using RalnoRa.Framework;
using RalnoRa.License;


namespace RalnoRa.Utils
{
    public static partial class GlobalVars
    {
        /// <summary>
        /// Rebuilds two maps from every permission row the provider returns: one for the user in
        /// SystemSettings.CurrentUser at call time, keyed by task resource id, and one keyed by
        /// user id and then task resource id. For example, rows (user 5, task 10, A), (5, 10, B)
        /// and (5, 11, C) give GlobalUserTaskPermissions[5] = {10: A, 11: C}.
        /// </summary>
        public static void LoadUserTasksPermissions()
        {
            try
            {
                // Both maps are replaced before the rows are read, so a failure while reading
                // leaves them empty or part-filled rather than holding the previous load.
                GlobalCurrentUserTaskPermissions = new Dictionary<int, UserTaskPermission>();
                GlobalUserTaskPermissions = new Dictionary<int, Dictionary<int, UserTaskPermission>>();
                var provider = new UserTaskPermissionConfigProvider();
                foreach (var item in provider.GetAll())
                {
                    // The current user's map keeps the first permission seen for a task and skips
                    // later duplicates, as does the per-user map below.
                    if (SystemSettings.CurrentUser != null && item.UserId == SystemSettings.CurrentUser.Id && !GlobalCurrentUserTaskPermissions.ContainsKey(item.TaskResourceId))
                    {
                        GlobalCurrentUserTaskPermissions.Add(item.TaskResourceId, item.Permission);
                    }

                    if (GlobalUserTaskPermissions.ContainsKey(item.UserId))
                    {
                        // A second row with the same user and task is skipped; the first is kept.
                        if (!GlobalUserTaskPermissions[item.UserId].ContainsKey(item.TaskResourceId))
                            GlobalUserTaskPermissions[item.UserId].Add(item.TaskResourceId, item.Permission);
                    }
                    else
                    {
                        // The first row seen for a user creates that user's inner map, already
                        // holding the row's task.
                        GlobalUserTaskPermissions.Add(item.UserId, new Dictionary<int, UserTaskPermission>() { { item.TaskResourceId, item.Permission } });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the method never rethrows.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Builds the tree of user actions that permissions are granted against and publishes it in
        /// GlobalXDPosActions. Most ids are the parent id plus a suffix, so a node's id spells its
        /// path, for example "xdpos" + "_config" + "_tables" + "_items" gives
        /// "xdpos_config_tables_items". Children keep the order in which they are added.
        /// </summary>
        public static void LoadXDPosUserActions()
        {
            // The root node; every branch below is attached under it, directly or through a parent
            // node.
            UserActionBE xdpos = new UserActionBE() { Id = "xdpos", Description = Language.Translate(706) }; //	  Global


            // GDPR is read here, so it must be assigned before this runs. The branch needs both
            // the GDPR setting being active and the licensed module.
            if (GDPR.Active && XDLicence.IsModuleActive(LicenseModules.GDPR))
            {
                UserActionBE sensitiveData = new UserActionBE() { Id = "SensitiveData", Description = Language.Translate(39917) }; // Dados sensíveis
                UserActionBE sensitiveDataShow = new UserActionBE() { Id = sensitiveData.Id + "_Show", Description = Language.Translate(39918) }; // Mostrar
                UserActionBE sensitiveDataConfig = new UserActionBE() { Id = sensitiveData.Id + "_Config", Description = Language.Translate(39919) };
                UserActionBE sensitiveDataForget = new UserActionBE() { Id = sensitiveData.Id + "_Forget", Description = Language.Translate(44336) };
                UserActionBE sensitiveDataShowDataGDPR = new UserActionBE() { Id = sensitiveData.Id + "_ShowData", Description = Language.Translate(44337) };
                // These two ids are not built from sensitiveData.Id, although both nodes are
                // placed under it.
                UserActionBE sensitiveDataRequestConsentment = new UserActionBE() { Id = "ConsentmentRequest", Description = Language.Translate(44338) };
                UserActionBE sensitiveDataGDPRConfig = new UserActionBE() { Id = "GDPRConfig", Description = Language.Translate(44339) };

                
                sensitiveData.ChildActions.Add(sensitiveDataShow);
                sensitiveData.ChildActions.Add(sensitiveDataConfig);
                sensitiveData.ChildActions.Add(sensitiveDataForget);
                sensitiveData.ChildActions.Add(sensitiveDataShowDataGDPR);
                sensitiveData.ChildActions.Add(sensitiveDataRequestConsentment);
                sensitiveData.ChildActions.Add(sensitiveDataGDPRConfig);
                
                // When present, the sensitive-data branch is the root's first child, ahead of the
                // POS functions branch.
                xdpos.ChildActions.Add(sensitiveData);
            }

            UserActionBE posfunctions = new UserActionBE()
            {
                Id = xdpos.Id + "_operations",
                Description = Language.Translate(20505) //Funções do Posto
            };

            // The node is attached before its children are added. Because the same object is
            // filled afterwards, the children added below still appear in the tree.
            xdpos.ChildActions.Add(posfunctions);

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_registercancel",
                Description = Language.Translate(4324) //Registo de Cancelamentos

            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_registerchange",
                Description = Language.Translate(4325) //Registo de Alterações

            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_tableselection",
                Description = Language.Translate(40069) //Seleção de Mesa
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_deletedocument",
                Description = Language.Translate(30406) //Anular Documento
            });
            
            // This sub-branch is filled first and attached at the point where it is added below,
            // so it sits after the delete-document entry in the child order.
            UserActionBE transfer = new UserActionBE()
            {
                Id = posfunctions.Id + "_transfers",
                Description = Language.Translate(4326) // Transferências
            };

            transfer.ChildActions.Add(new UserActionBE()
            {
                Id = transfer.Id + "_document",
                Description = Language.Translate(31810) // Documento
            });

            transfer.ChildActions.Add(new UserActionBE()
            {
                Id = transfer.Id + "_serie",
                Description = Language.Translate(31811) // Série
            });

            transfer.ChildActions.Add(new UserActionBE()
            {
                Id = transfer.Id + "_customer",
                Description = Language.Translate(100) // Cliente
            });

            transfer.ChildActions.Add(new UserActionBE()
            {
                Id = transfer.Id + "_subtotal",
                Description = Language.Translate(4005) // SubTotal
            });

            // Suffixes repeat across branches and stay distinct through their prefixes: this id is
            // "xdpos_operations_transfers_closeaccount", while the one added to posfunctions below
            // is "xdpos_operations_closeaccount".
            transfer.ChildActions.Add(new UserActionBE()
            {
                Id = transfer.Id + "_closeaccount",
                Description = Language.Translate(12362) //Fecho de Conta
            });
                
            posfunctions.ChildActions.Add(transfer);

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_opendrawer",
                Description = Language.Translate(4327) //Abertura Gaveta
            });
            
            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_navigate",
                Description = Language.Translate(5037) //Navegar Mesas
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_discount",
                Description = Language.Translate(4328) //Descontos
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_closeaccount",
                Description = Language.Translate(4329) //Fecho de Conta
            });
          
            // Same suffix as the transfer entry above. The ids differ by prefix:
            // "xdpos_operations_subtotal" against "xdpos_operations_transfers_subtotal".
            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_subtotal",
                Description = Language.Translate(39197) //Separação de Conta
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_partialpayments",
                Description = Language.Translate(4330) // Pagamentos Parciais
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_manager",
                Description = Language.Translate(5042) //Edição do Gestor Gorjeta
            });

            // This id is "xdpos_operations_paymentmodes". The table entry with the same suffix
            // further down becomes "xdpos_config_tables_paymentmodes".
            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_paymentmodes",
                Description = Language.Translate(5046) //Configuração de MB,Visa
            });

            posfunctions.ChildActions.Add(new UserActionBE()
            {
                Id = posfunctions.Id + "_editcashieropening",
                Description = Language.Translate(46430) //Editar Saldo de Abertura
            });
            

            // Another "_delivery" node is added later under the system options. That one's id is
            // "xdpos_config_system_delivery", so it does not clash with
            // "xdpos_operations_delivery" here.
            UserActionBE delivery = new UserActionBE()
            {
                Id = posfunctions.Id + "_delivery",
                Description = Language.Translate(12363) //Entrega ao Domicilio
            };

            delivery.ChildActions.Add(new UserActionBE()
            {
                Id = delivery.Id + "_order",
                Description = Language.Translate(30278) //Faturar Encomenda
            });

            delivery.ChildActions.Add(new UserActionBE()
            {
                Id = delivery.Id + "_finalize",
                Description = Language.Translate(30302)
            });


            delivery.ChildActions.Add(new UserActionBE()
            {
                Id = delivery.Id + "_finalizeall",
                Description = Language.Translate(20457) //Fechar Todas
            });

            posfunctions.ChildActions.Add(delivery);
         
            UserActionBE editPage = new UserActionBE();

            editPage = new UserActionBE()
            {
                Id = xdpos.Id + "_editpages",
                Description = Language.Translate(39179) // Edição de Páginas
            };

            // The page-editing node has no children, so it is a single permission.
            xdpos.ChildActions.Add(editPage);

            UserActionBE options = new UserActionBE()
            {
                Id = xdpos.Id + "_config",
                Description = Language.Translate(2019) //Opções
            };

            // Options groups the tables, system, documents, terminal, disco and other
            // sub-branches, and each of them is attached before it is filled.
            xdpos.ChildActions.Add(options);

            //Tabelas
            UserActionBE tables = new UserActionBE()
            {
                Id = options.Id + "_tables",
                Description = Language.Translate(30002) //Tabelas
            };

            // Ids under this branch take the form "xdpos_config_tables_" plus the suffix.
            options.ChildActions.Add(tables);

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_itemgroups",
                Description = Language.Translate(30011) //Grupos de Artigos
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_items",
                Description = Language.Translate(31087) // Artigos
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_taxes",
                Description = Language.Translate(31133) // Impostos
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_paymenttypes",
                Description = Language.Translate(1005) //Formas de Pagamento
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_paymentmodes",
                Description = Language.Translate(5046) //Modalidades de Pagamento
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_users",
                Description = Language.Translate(1008) // Utilizadores
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_customers",
                Description = Language.Translate(1057) // Clientes
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_EntityTypes",
                Description = Language.Translate(32153) //Tipos de Entidade
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_loadunloadplace",
                Description = Language.Translate(30843) //Locais Carga e Descarga
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_reasonscancellation",
                Description = Language.Translate(31062) //Motivos de Cancelamento
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_currency",
                Description = Language.Translate(14002) //Moedas
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_points",
                Description = Language.Translate(20480) //Pontos
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_ecotaxes",
                Description = Language.Translate(39200) //Eco Taxas
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_batch",
                Description = Language.Translate(39630) //Lotes
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_serialnumber",
                Description = Language.Translate(39554) //Número Série
            });
            
            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_itemattributes",
                Description = Language.Translate(39484) // Atributos de Artigos
            });

            tables.ChildActions.Add(new UserActionBE()
            {
                Id = tables.Id + "_businessaccount",
                Description = Language.Translate(32678) // Contas Internas
            });
            
            //Sistema

            UserActionBE config = new UserActionBE()
            {
                Id = options.Id + "_system",
                Description = "Sistema"
            };

            // The system branch gives ids of the form "xdpos_config_system_", for example
            // "xdpos_config_system_printers".
            options.ChildActions.Add(config);

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_general",
                Description = Language.Translate(1061) //Geral
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_printers",
                Description = Language.Translate(1010) //Impressoras
            });


            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_tables",
                Description = Language.Translate(1064) //Mesas
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_zones",
                Description = Language.Translate(1076) // Zonas
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_campaigns",
                Description = Language.Translate(30012) // Campanhas
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_pricetables",
                Description = Language.Translate(40336) //Tabelas de Preços
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_delivery",
                Description = Language.Translate(30175) //Entrega ao Domicilio
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_phcsync",
                Description = "PHC Sync"
            });

            config.ChildActions.Add(new UserActionBE()
            {
                Id = config.Id + "_sagesync",
                Description = "Sage Sync"
            });

            //Documentos
            UserActionBE document = new UserActionBE()
            {
                Id = options.Id + "_documents",
                Description = "Documentos" //Documentos
            };

            // Document configuration leaves come out as "xdpos_config_documents_types",
            // "xdpos_config_documents_series" and "xdpos_config_documents_counters".
            options.ChildActions.Add(document);

            document.ChildActions.Add(new UserActionBE()
            {
                Id = document.Id + "_types",
                Description = Language.Translate(10486) //Tipos de Documento
            });

            document.ChildActions.Add(new UserActionBE()
            {
                Id = document.Id + "_series",
                Description = Language.Translate(1004) // Séries
            });

            document.ChildActions.Add(new UserActionBE()
            {
                Id = document.Id + "_counters",
                Description = Language.Translate(1081) //Contadores
            });

            //Terminal
            UserActionBE terminal = new UserActionBE()
            {
                Id = options.Id + "_terminals",
                Description = Language.Translate(1100) //Terminal
            };

            // Terminal leaves are prefixed "xdpos_config_terminals_".
            options.ChildActions.Add(terminal);

            terminal.ChildActions.Add(new UserActionBE()
            {
                Id = terminal.Id + "_ini",
                Description = Language.Translate(1068) //Modo de Utilização
            });

            terminal.ChildActions.Add(new UserActionBE()
            {
                Id = terminal.Id + "_terminal",
                Description = Language.Translate(1069) //Terminal
            });

            terminal.ChildActions.Add(new UserActionBE()
            {
                Id = terminal.Id + "_keyboardshortcuts",
                Description = Language.Translate(1070)
            });

            terminal.ChildActions.Add(new UserActionBE()
            {
                Id = terminal.Id + "_functionspassword",
                Description = Language.Translate(13535)
            });

            //DISCO

            UserActionBE disco = new UserActionBE()
            {
                Id = options.Id + "_disco",
                Description = Language.Translate(1075) //Disco
            };

            // Disco leaves are prefixed "xdpos_config_disco_".
            options.ChildActions.Add(disco);

            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_cardseries",
                Description = Language.Translate(1065) //Séries de Cartões
            });


            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_blockedcards",
                Description = Language.Translate(13025) // Cartões Bloqueados
            });

            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_happyhours",
                Description = Language.Translate(1066) // Happy Hours
            });

            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_barprices",
                Description = Language.Translate(39180) // Preços do Espaço
            });

            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_ladiesnight",
                Description = Language.Translate(13538)
            });

            disco.ChildActions.Add(new UserActionBE()
            {
                Id = disco.Id + "_offersystem",
                Description = Language.Translate(212) // Sistema de Ofertas
            });

            // OUTROS

            UserActionBE other = new UserActionBE()
            {
                Id = options.Id + "_other",
                Description = Language.Translate(1014) //Other
            };


            // The "other" branch holds license, reports, editor, skins and connector entries under
            // the "xdpos_config_other_" prefix.
            options.ChildActions.Add(other);
        
            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_license",
                Description = Language.Translate(1077) //Licenças
            });

            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_xdreports",
                Description = Language.Translate(12299) //XD Reports
            });

            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_dokeditor",
                Description = Language.Translate(13534) //DOK Editor
            });

            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_skins",
                Description = "Skins"
            });

            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_smartconnect",
                Description = "XD Smart Connect"
            });

            other.ChildActions.Add(new UserActionBE()
            {
                Id = other.Id + "_poweron",
                Description = "XD Power On"
            });

            UserActionBE reports = new UserActionBE()
            {
                Id = xdpos.Id + "_reports",
                Description = Language.Translate(30004) //Report Analyser
            };

            // The reports, external executables and page configuration nodes are single leaves
            // directly under the root.
            xdpos.ChildActions.Add(reports);


            UserActionBE executables = new UserActionBE()
            {
                Id = xdpos.Id + "_externalexe",
                Description = Language.Translate(4095) //Executáveis Externos
            };

            xdpos.ChildActions.Add(executables);

            UserActionBE configPage = new UserActionBE()
            {
                Id = xdpos.Id + "_configpage",
                Description = Language.Translate(39181) //Configuração de Página
            };

            xdpos.ChildActions.Add(configPage);

            UserActionBE mobile = new UserActionBE()
            {
                Id = xdpos.Id + "_mobile",
                Description = Language.Translate(39361) //Mesas MOBILE
            };

            // The mobile branch's children are "xdpos_mobile_modifysettings",
            // "xdpos_mobile_closeaccount" and "xdpos_mobile_visible".
            xdpos.ChildActions.Add(mobile);

            mobile.ChildActions.Add(new UserActionBE()
            {
                Id = mobile.Id + "_modifysettings",
                Description = Language.Translate(39362) //Permitir alterar definições de Envio
            });

            mobile.ChildActions.Add(new UserActionBE()
            {
                Id = mobile.Id + "_closeaccount",
                Description = Language.Translate(40531) //Poder fazer Fecho Conta
            });

            mobile.ChildActions.Add(new UserActionBE()
            {
                Id = mobile.Id + "_visible",
                Description = Language.Translate(40532) //Ver Área Mobile
            });


            // CHECK IN
            UserActionBE CheckIn = new UserActionBE()
            {
                Id = xdpos.Id + "_chekin",
                Description = Language.Translate(45157)
            };

            // Its only child is "xdpos_chekin_modifyseries", built from the parent id as it
            // stands.
            xdpos.ChildActions.Add(CheckIn);

            CheckIn.ChildActions.Add(new UserActionBE()
            {
                Id = CheckIn.Id + "_modifyseries",
                Description = Language.Translate(45797)
            });


            // The scheduler branch is built only for the PKSched program.
            if (XDLicence.XDProgram == XDProg.PKSched)
            {
                //SCHEDULER
                string menuScheduler = "Scheduler";

                // Scheduler ids are built from "Scheduler" rather than from the root id, and they
                // mix separators: this node is "SchedulerMenu", while the edition leaves are
                // "Scheduler.new", "Scheduler.edit" and "Scheduler.delete".
                UserActionBE schedulerMenu = new UserActionBE()
                {
                    Id = menuScheduler + "Menu",
                    Description = Language.Translate(31336)
                };

                xdpos.ChildActions.Add(schedulerMenu);


                // Editar
                UserActionBE schedulerEdition = new UserActionBE()
                {
                    Id = menuScheduler + ".EditionGroup",
                    Description = Language.Translate(30306) //Edição
                };

                schedulerMenu.ChildActions.Add(schedulerEdition);

                schedulerEdition.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + ".new",
                    Description = Language.Translate(30307) //Novo
                });

                schedulerEdition.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + ".edit",
                    Description = Language.Translate(30308) //Edit
                });

                schedulerEdition.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + ".delete",
                    Description = Language.Translate(30309) //Eliminar 
                });


                //Agenda
                UserActionBE schedulerHandling = new UserActionBE()
                {
                    Id = menuScheduler + "_AppoitmentGroup",
                    Description = Language.Translate(38772) //Agendamentos
                };
                schedulerMenu.ChildActions.Add(schedulerHandling);

                schedulerHandling.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_open_appointment",
                    Description = Language.Translate(37408) //Abrir Reserva
                });

                schedulerHandling.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_delete_appointment",
                    Description = Language.Translate(37409) //Apagar Reserva
                });





                UserActionBE schedulerViews = new UserActionBE()
                {
                    Id = menuScheduler + "_ViewsGroup",
                    Description = Language.Translate(30367) //Vistas
                };
                // The views, grouping and filter groups get no children, so each acts as a single
                // permission.
                schedulerMenu.ChildActions.Add(schedulerViews);



                UserActionBE schedulerGroupBy = new UserActionBE()
                {
                    Id = menuScheduler + "_GroupingGroup",
                    Description = Language.Translate(31325) //Agrupar
                };
                schedulerMenu.ChildActions.Add(schedulerGroupBy);


                // RERCURSOS
                UserActionBE schedulerResources = new UserActionBE()
                {
                    Id = menuScheduler + "_ResourcesGroup",
                    Description = Language.Translate(38773) //Recursos
                };
                schedulerMenu.ChildActions.Add(schedulerResources);

                schedulerResources.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_entities",
                    Description = Language.Translate(32665) ///Contas Internas
                });



                UserActionBE schedulerFilters = new UserActionBE()
                {
                    Id = menuScheduler + "_FilterGroups",
                    Description = Language.Translate(37379) //Filtro
                };
                schedulerMenu.ChildActions.Add(schedulerFilters);


                UserActionBE schedulerPrint = new UserActionBE()
                {
                    Id = menuScheduler + "_PrintGroup",
                    Description = Language.Translate(32691) //Imprimir
                };

                schedulerMenu.ChildActions.Add(schedulerPrint);

                schedulerPrint.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_printPreview",
                    Description = Language.Translate(32692) //Versão de Impressão
                });



                UserActionBE schedulerData = new UserActionBE()
                {
                    Id = menuScheduler + "_DataGroup",
                    Description = Language.Translate(32693) //Dados
                };
                schedulerMenu.ChildActions.Add(schedulerData);

                schedulerData.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_refreshData",
                    Description = Language.Translate(32694)
                });


                //PREFERENCIAS

                UserActionBE schedulerPreferences = new UserActionBE()
                {
                    Id = menuScheduler + "_PreferencesGroup",
                    Description = Language.Translate(32695) //Preferências
                };
                schedulerMenu.ChildActions.Add(schedulerPreferences);

                schedulerPreferences.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_generalPreferences",
                    Description = Language.Translate(36870) //Geral
                });

                schedulerPreferences.ChildActions.Add(new UserActionBE()
                {
                    Id = menuScheduler + "_userPreferences",
                    Description = Language.Translate(36871) //Utilizador
                });
            }

            // The finished tree is published only at the end. If anything above throws, the
            // previously stored tree stays in place.
            GlobalXDPosActions = xdpos;
        }

        /// <summary>
        /// Replaces the attribute definitions with the provider's dictionary. The later methods
        /// look definitions up by attribute id, so this must run before LoadItemAttributeValues and
        /// LoadItemAttributePrices.
        /// </summary>
        public static void LoadItemAttributes()
        {
            ItemAttributeProvider provider = new ItemAttributeProvider();
            GlobalDicItemAttribute = provider.GetDictionary();
        }

        /// <summary>
        /// Attaches attributes and their values to the cached items by grouping the mapping rows by
        /// item key. Groups whose key is not in GlobalDictionaryItems are ignored.
        /// </summary>
        public static void LoadItemAttributeValues()
        {
            if (GlobalDicItemAttribute != null && GlobalDictionaryItems != null)
            {
                ItemAttributeMappingProvider provider = new ItemAttributeMappingProvider();

                // The grouping is materialised into a list once, before the loop starts.
                List<IGrouping<string, ItemAttributeMapping>> groups = new List<IGrouping<string, ItemAttributeMapping>>(provider.GetAll().GroupBy(x => x.ItemKeyId));

                foreach (var group in groups)
                {
                    if (GlobalDictionaryItems.ContainsKey(group.Key))
                    {
                        var item = GlobalDictionaryItems[group.Key];
                        foreach (var mapping in group)
                        {
                            // An attribute already on the item, whether from an earlier mapping in
                            // this group or from an earlier load, is reused instead of being added
                            // again.
                            var attribute = item.AttributeInfo.Attributes.FirstOrDefault(x => x.Id == mapping.AttributeId);
                            if (attribute == null && GlobalDicItemAttribute.ContainsKey(mapping.AttributeId))
                            {
                                // The item gets a clone of the global definition with its values
                                // emptied, so it ends up holding only the values its own mappings
                                // name. StockControl and AskPrice come from the first mapping that
                                // creates the attribute; later mappings for the same attribute do
                                // not change them.
                                attribute = GlobalDicItemAttribute[mapping.AttributeId].Clone();
                                attribute.Values.Clear();
                                attribute.StockControl = mapping.StockControl;
                                attribute.AskPrice = mapping.AskPrice;
                                item.AttributeInfo.Attributes.Add(attribute);
                            }

                            // The attribute is never null here. Reaching this block needs the id
                            // in GlobalDicItemAttribute, so either it was found on the item or the
                            // clone was just added above.
                            if (mapping.ItemKeyId == item.KeyId && GlobalDicItemAttribute.ContainsKey(mapping.AttributeId))
                            {
                                // The value is looked up in the global definition, because the
                                // item's clone was emptied. A mapping whose value id is unknown
                                // adds nothing.
                                var attributeValue = GlobalDicItemAttribute[mapping.AttributeId].Values.FirstOrDefault(x => x.Id == mapping.AttributeValueId);

                                if (attributeValue != null)
                                {
                                    var valueClone = attributeValue.Clone();
                                    // Example: mappings (attribute 3, value 7, order 2) and
                                    // (attribute 3, value 8, order 1) give the item one attribute
                                    // 3 holding value 7 with Order 2 and value 8 with Order 1, in
                                    // that list order.
                                    valueClone.Order = mapping.ValueOrder;
                                    attribute.Values.Add(valueClone);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Appends every price row to the AttributePriceInfo.Prices list of its cached item,
        /// grouped by item key. Rows for items missing from the cache are dropped, and nothing
        /// checks for rows already present.
        /// </summary>
        public static void LoadItemAttributePrices()
        {
            // The attribute definitions are not read below, but both caches must be loaded before
            // any price is attached.
            if (GlobalDicItemAttribute != null && GlobalDictionaryItems != null)
            {
                ItemAttributePricesProvider itemAttributePricesProvider = new ItemAttributePricesProvider();

                List<IGrouping<string, ItemAttributePrices>> groups = new List<IGrouping<string, ItemAttributePrices>>(itemAttributePricesProvider.GetAll().GroupBy(x => x.ItemKeyId));

                foreach (IGrouping<string, ItemAttributePrices> group in groups)
                {
                    if (GlobalDictionaryItems.ContainsKey(group.Key))
                    {
                        ItemBE item = GlobalDictionaryItems[group.Key];
                        foreach (ItemAttributePrices itemAttributePrices in group)
                        {
                            item.AttributeInfo.AttributePriceInfo.Prices.Add(itemAttributePrices);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the batch type lookup with the provider's dictionary.
        /// </summary>
        public static void LoadBatchTypes()
        {
            BatchTypeProvider batchTypeProvider = new BatchTypeProvider();
            GlobalBatchTypes = batchTypeProvider.GetDictionary();
        }

        /// <summary>
        /// Replaces the serial number type lookup with the provider's dictionary.
        /// </summary>
        public static void LoadSerialNumberTypes()
        {
            SerialNumberTypeProvider serialNumberTypeProvider = new SerialNumberTypeProvider();
            GlobalSerialNumberTypes = serialNumberTypeProvider.GetDictionary();
        }

        static void CancelPendindTefTransaction()
        {
        }

        static void DoInitialTefActions()
        {
        }

        /// <summary>
        /// True only for the XDPOS default program when no current user, no preferences, or
        /// preferences with AllowMultipleViews off are set. For example, an XDPOS user whose
        /// preferences allow multiple views gets false.
        /// </summary>
        public static bool AllowCache
        {
            //Desligado em multi tenant
            get
            {
                return XDLicence.DefaultXDProg == XDProg.XDPOS &&
                       (SystemSettings.CurrentUser == null || SystemSettings.CurrentUser.Preferences == null ||
                        !SystemSettings.CurrentUser.Preferences.AllowMultipleViews);
            }
        }

        public static bool ConsultationMode => _consultationMode;

        /// <summary>
        /// The setter stores the number and, when GlobalListEmployee is loaded, replaces
        /// SystemSettings.CurrentUser. An employee whose Obs is "-1" is reloaded in full through
        /// UserProvider, any other match is used as the list entry itself, and an unknown number
        /// gives an empty UserBE. With no list loaded, the current user is left unchanged. The
        /// setter does not rebuild the current user's task permission map.
        /// </summary>
        public static int GlobalEmployeeNumber
        {
            get { return _globalEmployeeNumber; }
            set
            {
                _globalEmployeeNumber = value;

                if (GlobalListEmployee != null)
                {
                    var emp = GlobalListEmployee.FirstOrDefault(x => x.Id == value);
                    if (emp != null)
                    {
                        if (!string.IsNullOrEmpty(emp.Obs) && emp.Obs == "-1") // EmployeeViewMode.AllInformation
                        {
                            SystemSettings.CurrentUser = new UserProvider().Get(_globalEmployeeNumber);
                        }
                        else
                        {
                            SystemSettings.CurrentUser = emp;
                        }


                    }
                    else
                    {
                        SystemSettings.CurrentUser = new UserBE();
                    }
                }
            }
        }

        /// <summary>
        /// On first read, loads delivery config 1 from the provider and keeps it for later reads.
        /// If the provider returns null, the next read queries it again. Setting null forces a
        /// reload on the next read.
        /// </summary>
        public static DeliveryConfigBE GlobalDeliveryConfig
        {
            get
            {
                if (_globalDeliveryConfig == null)
                {
                    DeliveryProvider provider = new DeliveryProvider();
                    _globalDeliveryConfig = provider.DeliveryConfigSelect(1);
                    return _globalDeliveryConfig;
                }
                else
                {
                    return _globalDeliveryConfig;

                }
            }
            set { _globalDeliveryConfig = value; }
        }

        /// <summary>
        /// Always true, because the expression is a constant.
        /// </summary>
        public static bool EnableConfigCache => true;

        /// <summary>
        /// Plain wrapper over _GDPR. LoadXDPosUserActions reads it to decide whether to build the
        /// sensitive-data branch.
        /// </summary>
        public static GDPRSettings GDPR
        {
            get => _GDPR;
            set => _GDPR = value;
        }

        /// <summary>
        /// Resolves the service once into a local, so the lookup runs a single time per check. True
        /// only when a service is found and reports itself valid.
        /// </summary>
        public static bool IsMBReferenceReadyToUse
        {
            get
            {
                IMBReferenceService mbReferenceService = MBReferenceService;

                return mbReferenceService != null && mbReferenceService.IsValid;
            }
        }

        /// <summary>
        /// Returns null when the module is not licensed or the configured service id is the "none"
        /// id. Otherwise it returns the first entry in GlobalListMBReferenceService with that
        /// ServiceId, or null if none matches.
        /// </summary>
        public static IMBReferenceService MBReferenceService
        {
            get
            {
                // The && operator stops early, so GlobalXConfigBE is read only when the module is
                // licensed.
                if (XDLicence.IsModuleActive(LicenseModules.MBReferenceService) && GlobalXConfigBE.OtherConfigurations.MBReferenceServiceId != MBReferenceServiceNone.Id)
                {
                    return GlobalListMBReferenceService.FirstOrDefault(x => x.ServiceId == GlobalXConfigBE.OtherConfigurations.MBReferenceServiceId);
                }

                return null;
            }
        }

        /// <summary>
        /// Plain wrapper over _nextInvoiceDestinationCashier.
        /// </summary>
        public static BusinessAccount NextInvoiceDestinationCashier
        {
            get { return _nextInvoiceDestinationCashier; }
            set { _nextInvoiceDestinationCashier = value; }
        }

        /// <summary>
        /// Returns the stored price and the pending force flag, then clears the flag so a force
        /// applies to a single read only. The price itself is kept. Example: after
        /// SetGlobalPrice(5m, true), the first call returns 5 with forcePrice true and the second
        /// returns 5 with forcePrice false.
        /// </summary>
        public static decimal GetGlobalPrice(out bool forcePrice)
        {
            forcePrice = forceGlobalPrice;
            forceGlobalPrice = false;
            return GlobalPrice;
        }

        /// <summary>
        /// Because forcePrice defaults to false, setting a price without it also cancels a force
        /// still pending from an earlier call.
        /// </summary>
        public static void SetGlobalPrice(decimal price, bool forcePrice = false)
        {
            forceGlobalPrice = forcePrice;
            GlobalPrice = price;
        }

        /// <summary>
        /// Rebuilds the contract detail lookup as one list per item key, keeping the order in which
        /// the provider returns the rows. For example, rows for keys A, B and A give A → [first,
        /// third] and B → [second].
        /// </summary>
        private static void LoadItemContractsDetailsDictionary()
        {
            ItemContractDetailsDictionary = new Dictionary<string, List<ItemContractDetail>>();

            ItemContractDetailProvider provider = new ItemContractDetailProvider();

            // ForEach here is the List<T> method, so GetAll returns a list that is read completely
            // during the call.
            provider.GetAll().ForEach(d =>
            {
                if (ItemContractDetailsDictionary.ContainsKey(d.ItemKeyId))
                {
                    ItemContractDetailsDictionary[d.ItemKeyId].Add(d);
                }
                else
                {
                    ItemContractDetailsDictionary.Add(d.ItemKeyId, new List<ItemContractDetail> { d });
                }
            });
        }

        /// <summary>
        /// Rebuilds the composite detail lookup the same way, grouping rows into one list per item
        /// key in provider order and replacing any earlier dictionary.
        /// </summary>
        private static void LoadItemCompositeDetailsDictionary()
        {
            ItemCompositeDetailsDictionary = new Dictionary<string, List<CompositeDetail>>();

            CompositeDetailProvider provider = new CompositeDetailProvider();

            provider.GetAll().ForEach(d =>
            {
                if (ItemCompositeDetailsDictionary.ContainsKey(d.ItemKeyId))
                {
                    ItemCompositeDetailsDictionary[d.ItemKeyId].Add(d);
                }
                else
                {
                    ItemCompositeDetailsDictionary.Add(d.ItemKeyId, new List<CompositeDetail> { d });
                }
            });
        }
    }
}
