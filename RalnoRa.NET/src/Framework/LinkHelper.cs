/*
 * Holds a source object with property paths for the source and target sides, plus a target object
 * and an interface type; it performs no linking itself and only keeps these values.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class LinkHelper
    {
        Type _interfaceType;
        BindableBase _source;
        BindableBase _target;
        string _sourcePropertyPath;
        string _targetPropertyPath;

        /// <summary>
        /// Target and InterfaceType are not set here and stay null until assigned through their
        /// properties; no path is checked against the objects.
        /// </summary>
        public LinkHelper(BindableBase source, string sourcePropertyPath, string targetPropertyPath)
        {
            _source = source;
            _sourcePropertyPath = sourcePropertyPath;
            _targetPropertyPath = targetPropertyPath;
        }

        public Type InterfaceType
        {
            get { return _interfaceType; }
            set { _interfaceType = value; }
        }
        public BindableBase Source
        {
            get { return _source; }
            set { _source = value; }
        }
        public BindableBase Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public string SourcePropertyPath
        {
            get { return _sourcePropertyPath; }
            set { _sourcePropertyPath = value; }
        }

        public string TargetPropertyPath
        {
            get { return _targetPropertyPath; }
            set { _targetPropertyPath = value; }
        }

    }


}
