/*
 * Builds one points evaluator for each active configuration whose date window covers the current
 * time, and then sums the points those evaluators give for a transaction document. A configuration
 * gets its evaluator either by having its criteria expression compiled at run time into a class,
 * or from a prebuilt adapter. The constructor subscribes to the global settings' list-change
 * event, so CheckConfigList rebuilds the evaluators whenever the list changes. CheckConfigList
 * fills Evaluators and OrderedConfigs together, and GetPoints relies on that pairing to find each
 * config's evaluator.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class PointSystemManager
    {
        /// <summary>
        /// Source placed before the criteria expression, which becomes the body of
        /// CalculatePointsFor: the expression can read Document, AllowDecimal and Params and sets
        /// TotalPoints, the value GetPoints returns.
        /// </summary>
        const string ClassHeader = @"
								using System;
								using RalnoRa.Entities;
								using RalnoRa.Business;
								using RalnoRa.Data;
								using RalnoRa.Utils;
								using System.Collections.Generic;
								namespace RalnoRa
                                {
									class Foo : IDocumentToPointsAdapter
									{
										decimal TotalPoints = 0;
										public void CalculatePointsFor(ItemTransactionDocument Document, bool AllowDecimal, object[] Params)
										{";

        /// <summary>
        /// Closes the method the header opened, so the expression must leave its braces balanced;
        /// TotalPoints is a field, so its value persists between calls on one instance.
        /// </summary>
        const string ClassFooter = @"	}

										public decimal GetPoints()
										{
											return TotalPoints;

										}
									}
                                }";

        /// <summary>
        /// Null until CheckConfigList runs, and that happens at construction only when global
        /// settings exist; HasPointsConfig treats null as empty.
        /// </summary>
        List<PointsConfig> OrderedConfigs;
        private string editableBody = string.Empty;
        /// <summary>
        /// Every config added here is also added to OrderedConfigs, so each config that GetPoints
        /// iterates has an entry.
        /// </summary>
        Dictionary<PointsConfig, IDocumentToPointsAdapter> Evaluators = new Dictionary<PointsConfig, IDocumentToPointsAdapter>();
        public PointSystemManager()
        {
            if (GlobalVars.GlobalPointSystemSettings != null)
            {
                GlobalVars.GlobalPointSystemSettings.ConfigListChanged += GlobalPointSystemSettings_ConfigListChanged;
                CheckConfigList();
            }
        }

        public void CheckConfigList()
        {
            // Both collections are rebuilt from scratch, so removed or inactive configs drop out.
            OrderedConfigs = new List<PointsConfig>();
            Evaluators.Clear();
            foreach (var config in GlobalVars.GlobalPointSystemSettings.ConfigList)
            {
                // The date check uses the time of the rebuild, so a config that expires later
                // stays in use until the next list change.
                if (config.Active && config.StartDate <= DateTime.Now && config.EndDate >= DateTime.Now)
                {
                    IDocumentToPointsAdapter evaluator = null;
                    if (!config.IsPreCompiled)
                    {
                        IPointsCriteria criteria = config.Criteria;
                        evaluator = EvaluateExpression(criteria);
                    }
                    else
                    {
                        try
                        {
                            // The criteria object may itself be an adapter; otherwise
                            // PreCompiledType names a type that is loaded and created with its
                            // parameterless constructor.
                            if (config.Criteria is IDocumentToPointsAdapter)
                            {
                                evaluator = config.Criteria as IDocumentToPointsAdapter;
                            }
                            else
                            {
                                evaluator = (IDocumentToPointsAdapter)Activator.CreateInstance(Type.GetType(config.PreCompiledType));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A config whose evaluator could not be built is left out and never scores.
                    if (evaluator != null)
                    {
                        Evaluators.Add(config, evaluator);
                        OrderedConfigs.Add(config);
                    }
                }
            }
            // OrderBy is stable, so configs with equal Order keep their list sequence.
            OrderedConfigs = OrderedConfigs.OrderBy(x => x.Order).ToList();
        }

        private void GlobalPointSystemSettings_ConfigListChanged(object sender, EventArgs e)
        {
            CheckConfigList();
        }

        /// <summary>
        /// Wraps the expression in the class template, compiles it and creates the first type it
        /// declares; any failure, including compile errors, is logged and gives null.
        /// </summary>
        private IDocumentToPointsAdapter EvaluateExpression(IPointsCriteria criteria)
        {
            editableBody = criteria.GetExpression();
            string source = ClassHeader + editableBody + ClassFooter;
            try
            {
                Assembly asm = null;
                asm = CompileSource(source);

                // now get all its types
                Type[] atypes = asm.GetTypes();

                // The template declares only Foo, so the first type is that class.
                Type objfound = atypes[0];

                // now create an instance of that type
                if (objfound.GetInterface("RalnoRa.Business.IDocumentToPointsAdapter") != null)
                    return (IDocumentToPointsAdapter)asm.CreateInstance(objfound.FullName);
                else
                    throw new InvalidOperationException("Class must implement RalnoRa.Business.IDocumentToPointsAdapter");


            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            return null;
        }

        public decimal GetPoints(ItemTransactionDocument document)
        {
            decimal totalPoints = 0;
            foreach (var config in OrderedConfigs)
            {
                IDocumentToPointsAdapter evaluator = Evaluators[config];
                IPointsCriteria criteria = config.Criteria;
                if (evaluator != null)
                {
                    // The criteria parameters are fetched again on each call.
                    evaluator.CalculatePointsFor(document, config.AllowDecimalPoints, criteria.GetParams());
                    decimal points = evaluator.GetPoints();
                    if (!config.AllowDecimalPoints)
                    {
                        // Truncate drops the fraction toward zero: 7.9 becomes 7 and -2.5 becomes
                        // -2.
                        points = Math.Truncate(points);
                    }
                    totalPoints += points;
                    // Example: cumulative config with Order 1 gives 10, non-cumulative config with
                    // Order 2 gives 5, and config with Order 3 would give 8; the total is 15 and
                    // the third config is skipped. A non-cumulative config that scores 0 does not
                    // stop the loop.
                    if (points > 0 && !config.Cumulative)
                    {
                        break;
                    }
                }
            }
            return totalPoints;
        }

        public bool HasPointsConfig()
        {
            if (OrderedConfigs != null && OrderedConfigs.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compiles the source as a library that references System.dll and the assembly defining
        /// IDocumentToPointsAdapter, and returns the compiled assembly.
        /// </summary>
        private Assembly CompileSource(string sourceCode)
        {

            CodeDomProvider cpd = new CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters();

            cp.ReferencedAssemblies.Add("System.dll");
            cp.ReferencedAssemblies.Add(typeof(IDocumentToPointsAdapter).Assembly.Location);
            // True - exe file generation, false - dll file generation
            cp.GenerateExecutable = false;

            try
            {
                // Compile the source
                CompilerResults cr = cpd.CompileAssemblyFromSource(cp, sourceCode);

                // All compiler messages, warnings included, are collected into one message with
                // their line numbers, which are relative to the wrapped source and not to the
                // expression.
                if (cr.Errors.HasErrors)
                {
                    StringBuilder errors = new StringBuilder();
                    foreach (CompilerError err in cr.Errors)
                        errors.AppendLine($"Error ({err.ErrorNumber}): {err.ErrorText.Replace('\r', ' ')} at line {err.Line}");
                    throw new InvalidOperationException(errors.ToString());
                }
                else
                {
                    return cr.CompiledAssembly;
                }

            }
            catch (Exception ex)
            {
                // This also catches the compile-error exception above, so callers receive those
                // errors inside an "Unknown error" message.
                throw new InvalidOperationException("Unknown error: " + ex);
            }
        }
    }
}
