/*
 * Event data for a search: the PresenterBase<T> that handles it and the entered search string. The
 * constructor sets both, and all properties are read-only, so the arguments stay fixed once
 * created.
 */
using System;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Utils
{
    public class SearchEventArgs<T> : EventArgs
    {
        T _entity;
        PresenterBase<T> _presenter;
        String _searchString;

        public T Entity
        {
            get { return _entity; }
        }

        public PresenterBase<T> Presenter
        {
            get { return _presenter; }
        }

        public String SearchString
        {
            get { return _searchString; }
        }

        public SearchEventArgs(PresenterBase<T> presenter, string searchString)
            : base()
        {
            _presenter = presenter;
            _searchString = searchString;
        }
    }
}
