/*
 * Defines the data for a tax-regime migration request and a task that carries it out. UpdateAOData
 * holds the series flagged as duplicates, a series mapping, the target tax regime and whether
 * prices include tax. The task deserializes that object from TaskData and passes it to
 * UpdateAODataProvider on a cloned database. On success it asks for a shutdown so that all
 * workstations restart. In every case it marks itself Executed and stores that status through
 * AppTaskProvider.
 */
using System;
using RalnoRa.Entities;
using Dapper;
using System.Collections.Generic;
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Data.Providers
{
    #region UpdateAOData / UpdateAODataTask

    // dados de pedido de migração
    public class UpdateAOData
    {
        /// <summary>
        /// Lista de séries com duplicados
        /// </summary>
        public List<Tuple<bool, XConfigDocumentsSeriesBE>> Series { get; set; }

        /// <summary>
        /// Para cada série associada a um documento, vai buscar a correspondente série
        /// </summary>
        public Dictionary<int, int> SeriesMatch { get; set; }

        /// <summary>
        /// Regime de IVA para converter.
        /// </summary>
        public AOTaxRegime Tax { get; set; }

        /// <summary>
        /// Preços com iva incluido ?
        /// </summary>
        public bool CalculateWithTaxIncluded { get; set; }

        /// <summary>
        /// São válidos os dados fornecidos ?
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Validate never returns false: each failed check throws, so a caller gets either true
            // or an exception.
            if (Series == null)
            {
                throw new Exception("Séries não atribuídas.");
            }

            if (SeriesMatch == null)
            {
                throw new Exception("Série padrão não atribídas.");
            }

            // há alguma série nova ? (criou duplicados)
            if (Series.Exists(x => x.Item1) == false)
            {
                // This throws when no tuple is flagged true, for example two existing series with
                // no duplicates created, and also when the list is empty.
                throw new Exception("Não fora adicionadas novas séries.");
            }

            return true;
        }
    }
    #endregion

    public class UpdateAODataTask : BaseAppTask
    {
        /// <summary>
        /// Backing field for IsExecuting. It is set at the start of Execute and cleared in the
        /// finally blocks.
        /// </summary>
        private bool _isExecuting;

        #region overrides props

        public override bool IsNew { get; set; }

        public override Guid TaskGuid { get; set; }

        public override Type TaskType => typeof(UpdateAODataTask);

        public override string TaskData { get; set; }

        public override string Description { get; set; }

        public override DateTime ExecutionDate { get; set; }

        public override AppTaskStatus Status { get; set; }

        public override bool IsNotify { get; set; }

        public override bool IsExecuting { get => _isExecuting; }

        public override bool IsPersistent => false;
        public override bool IsNotifying
        {
            get;
            set;
        }

        #endregion

        public override void Execute(System.ComponentModel.BackgroundWorker bw)
        {
            _isExecuting = true;

            // The JSON is deserialized before either branch, so malformed TaskData throws on the
            // calling thread before any status is written.
            var data = JsonConvert.DeserializeObject<UpdateAOData>(TaskData);

            // The cloned database object is shared by both providers, so the migration and the
            // status update go through the same instance.
            var db = Db.CurrentDatabase.Clone();

            AppTaskProvider taskProvider = new AppTaskProvider(db);
            UpdateAODataProvider dataProvider = new UpdateAODataProvider(db);

            // When the worker is idle, the work is attached to DoWork and run in the background.
            // When it is busy, the same steps run synchronously on the calling thread.
            if (!bw.IsBusy)
            {
                bw.DoWork += (sender, e) =>
                {
                    try
                    {
                        dataProvider.Execute(data);

                        // This is reached only if the provider returned without throwing.
                        Shutdown.OnShutDownRequest(
                            String.Format("A tarefa \"{0}\" foi realizada com sucesso em {1} !\nÉ necessário reiniciar todos os postos.", Description, DateTime.Now.ToString("yyyy-MM-dd HH:mm"))
                            , true, true, true);
                    }
                    catch (Exception ex)
                    {
                        // Inside DoWork, BackgroundWorker catches this exception and reports it
                        // through RunWorkerCompletedEventArgs.Error, so it does not reach the
                        // caller of Execute.
                        throw ex;
                    }
                    finally
                    {
                        // Status becomes Executed and is saved whether the provider succeeded or
                        // threw.
                        Status = AppTaskStatus.Executed;
                        taskProvider.SetStatus(TaskGuid.ToString(), Status);

                        _isExecuting = false;
                    }
                };
                bw.RunWorkerAsync();
            }
            else
            {
                try
                {
                    dataProvider.Execute(data);

                    Shutdown.OnShutDownRequest(
                        String.Format("A tarefa \"{0}\" foi realizada com sucesso em {1} !\nÉ necessário reiniciar todos os postos.", Description, DateTime.Now.ToString("yyyy-MM-dd HH:mm"))
                        , true, true, true);
                }
                catch (Exception ex)
                {
                    // On the synchronous path, the exception reaches the caller of Execute after
                    // the finally block has saved the status.
                    throw ex;
                }
                finally
                {
                    Status = AppTaskStatus.Executed;
                    taskProvider.SetStatus(TaskGuid.ToString(), Status);

                    _isExecuting = false;
                }
            }
        }
    }
}
