using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Utils
{
    /// <summary>
    /// Binds the report's parameters to the view model, so that parameter values follow the
    /// selected record.
    /// </summary>
    public class ReportParameterFactory
    {
        ReportBase _reportBase;
        ViewModelBase _viewModelBase;
        Type _paramType;

        /// <summary>
        /// Uses the view model's ModelType as the parameter type, and throws if viewModelBase is
        /// null.
        /// </summary>
        public ReportParameterFactory(ReportBase reportBase, ViewModelBase viewModelBase) : this(reportBase, viewModelBase, viewModelBase.ModelType)
        {
        }

        public ReportParameterFactory(ReportBase reportBase, ViewModelBase viewModelBase, Type paramType)
        {
            _reportBase = reportBase;
            _viewModelBase = viewModelBase;
            _paramType = paramType;
        }

        public ReportBase ReportBase
        {
            get { return _reportBase; }
            set { _reportBase = value; }
        }

        public ViewModelBase ViewModelBase
        {
            get { return _viewModelBase; }
            set { _viewModelBase = value; }
        }

        public void CreateParameters()
        {
            // find all parameters 
            var parameters = GetParameters(_paramType);

            // Count enumerates the deferred query, and the foreach then runs it again.
            if (parameters.Count() > 0)
            {
                foreach (ReportParameter parameter in parameters)
                {
                    // initial state
                    parameter.IsEnabled = false;
                    // set value of the parameter to selected object's value
                    parameter.SetParameterValue(_viewModelBase.BaseModel, false);
                    // set a rerefence on the viewmodel
                    parameter.ViewModeBase = _viewModelBase;
                    // every time a new object is selected, update the parameter's value
                    _viewModelBase.BaseModelUpdated += parameter.UpdateParameter;
                }
            }
            else
            {
                // When the report has no typed parameters, DynamicReport builds them from its own
                // field list and other reports from the entity's columns.
                if (_reportBase is DynamicReport)
                {
                    CreateDynamicParameters((_reportBase as DynamicReport).Data.Fields);
                } else
                    // old school way of creating dynamic entity parameters
                    CreateDynamicParameters();
            }

        }

        /// <summary>
        /// Same as CreateParameters, but the initial value comes from the given entity and updates
        /// go through UpdateParameterFromKeyValue.
        /// </summary>
        public void CreateParameters(object entity, Type entityType)
        {
            // find all parameters 
            var parameters = GetParameters(entityType);

            if (parameters.Count() > 0)
            {
                foreach (ReportParameter parameter in parameters)
                {
                    // initial state
                    parameter.IsEnabled = false;
                    // set value of the parameter to selected object's value
                    parameter.SetParameterValue(entity, false);
                    // set a rerefence on the viewmodel
                    parameter.ViewModeBase = _viewModelBase;
                    // every time a new object is selected, update the parameter's value
                    _viewModelBase.BaseModelUpdated += parameter.UpdateParameterFromKeyValue;
                }
            }
            else
            {
                CreateDynamicParameters();
            }

        }

        /// <summary>
        /// Makes no parameters when the view model has no ModelKeyType, even if the report has
        /// columns for the entity.
        /// </summary>
        public void CreateDynamicParameters()
        {
            var fields = _reportBase.GetColumnsForEntity(_paramType);
            // param type to be created from present
            if (_viewModelBase.ModelKeyType != null)
            {
                var paramType = _viewModelBase.ModelKeyType;

                // Each field gets its own borderless, unnamed group, so one parameter is shown per
                // group.
                foreach (EntityType field in fields)
                {
                    var param = (ReportParameter)Activator.CreateInstance(typeof(ReportParameter<>).MakeGenericType(paramType));

                    // set parameter's name and params
                    param.Name = field.Field;
                    param.ParamField = field.Field;
                    // The placeholder is the field name with an @ prefix, e.g. MemberId becomes
                    // @MemberId.
                    param.ParamHolder = "@" + field.Field;
                    param.ParamValue = _viewModelBase.ModelKeyString;
                    // set the value from present object
                    param.SetParameterValue(_viewModelBase.BaseModel, false);
                    // initial state
                    param.IsEnabled = false;
                    // Dynamic marks parameters built here rather than declared on the report.
                    param.Dynamic = true;
                    // set a reference on the view model
                    param.ViewModeBase = _viewModelBase;
                    // when parameters need updating
                    _viewModelBase.BaseModelUpdated += param.UpdateParameter;
                    // add params to report
                    _reportBase.ParameterGroups.Add(new ReportParameterGroup("") { ShowGroupBoxBorder = false, Parameters = new List<ReportParameter>() { param } });
                }
            }
        }

        /// <summary>
        /// Like the parameterless version, but the generic type and initial value come from the
        /// arguments; a null type or value makes nothing.
        /// </summary>
        public void CreateDynamicParameters(Type valueType, object value)
        {
            var fields = _reportBase.GetColumnsForEntity(_paramType);
            // param type to be created from present
            if (valueType != null && value != null)
            {
                foreach (EntityType field in fields)
                {
                    var param = (ReportParameter)Activator.CreateInstance(typeof(ReportParameter<>).MakeGenericType(valueType));

                    // set parameter's name and params
                    param.Name = field.Field;
                    param.ParamField = field.Field;
                    param.ParamHolder = "@" + field.Field;
                    // The cast gives null for a value that is not a string.
                    param.ParamValue = value as String;
                    // set the value from object
                    param.SetParameterValue(value, false);
                    // initial state
                    param.IsEnabled = false;
                    param.Dynamic = true;
                    // set a reference on the view model
                    param.ViewModeBase = _viewModelBase;
                    // when parameters need updating
                    _viewModelBase.BaseModelUpdated += param.UpdateParameter;
                    // add params to report
                    _reportBase.ParameterGroups.Add(new ReportParameterGroup("") { ShowGroupBoxBorder = false, Parameters = new List<ReportParameter>() { param } });
                }
            }
        }

        /// <summary>
        /// Entity types are matched by short name, so same-named types in different namespaces
        /// count as equal.
        /// </summary>
        public void CreateDynamicParameters(List<DynamicReportField> fields)
        {
            var dynParams = fields.Where(p => p.EntityType != null && p.EntityType.Name.Equals(_paramType.Name));

            foreach (DynamicReportField field in dynParams)
            {
                // The generic type is created from ModelKeyType; when that is null,
                // MakeGenericType throws.
                var paramType = _viewModelBase.ModelKeyType;
                var param = (ReportParameter)Activator.CreateInstance(typeof(ReportParameter<>).MakeGenericType(paramType));

                // set parameter's name and params
                param.Name = field.Name;
                param.ParamField = field.Name;
                param.ParamHolder = "@" + field.Name;
                param.ParamValue = _viewModelBase.ModelKeyString;
                // set the value from present object
                param.SetParameterValue(_viewModelBase.BaseModel, false);
                // initial state
                param.IsEnabled = false;
                param.Dynamic = true;
                // set a reference on the view model
                param.ViewModeBase = _viewModelBase;
                // when parameters need updating
                _viewModelBase.BaseModelUpdated += param.UpdateParameter;
                // add params to report
                _reportBase.ParameterGroups.Add(new ReportParameterGroup("") { ShowGroupBoxBorder = false, Parameters = new List<ReportParameter>() { param } });
            }
        }

        /// <summary>
        /// Finds parameters whose generic argument is exactly entityType, so derived or base types
        /// do not match.
        /// </summary>
        private IEnumerable<ReportParameter> GetParameters(Type entityType)
        {
            var parameters = _reportBase.ParameterGroups.SelectMany(paramGroups => paramGroups.Parameters, (paramGroups, parameter) => new { paramGroups, parameter })
                .Where(a => a.parameter.GetType().IsGenericType)
                .SelectMany(a => a.parameter.GetType().GetGenericArguments(), (a, genArg) => new { a, genArg })
                .Where(a => a.genArg.UnderlyingSystemType.Equals(entityType))
                .Select(a => a.a.parameter);

            return parameters;
        }
    }
}
