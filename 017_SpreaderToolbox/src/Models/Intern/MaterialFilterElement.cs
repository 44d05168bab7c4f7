/*
 * Holds the criteria of a material filter as nullable, bindable properties, where null means a
 * criterion is not set. Every setter goes through Prism's SetProperty, which stores the value and
 * raises PropertyChanged only when it differs from the old one. Two pairs are kept in step: a
 * single machine type with a list of machine types, and a list of countries with one country
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Prism.Mvvm;

namespace SpreaderToolbox.Models.Intern
{
    /// <summary>
    /// Implements IAppFilterElement, so code written against that interface can take this object
    /// while views bind to its properties.
    /// </summary>
    public class MaterialFilterElement: BindableBase, IAppFilterElement
    {
        private double? _acWeite50;
        private double? _acWinkel50;
        private double? _awMittel;
        private double? _ca;
        private double? _cao;
        private double? _caco3;
        private string? _country;
        private double? _k;
        private double? _kdMittel;
        private List<string>? _machineTypes;
        private double? _massAma;
        private double? _mgo;
        private double? _mgco3;
        private double? _n;
        private double? _p;
        private double? _p205;
        private double? _s;
        private double? _so3;
        private string? _searchName;
        private double? _weight1L;
        private string? _machineType;
        private List<string>? _countries;

        public double? acWeite50
        {
            get => _acWeite50;
            set => SetProperty(ref _acWeite50, value);
        }

        public double? acWinkel50
        {
            get => _acWinkel50;
            set => SetProperty(ref _acWinkel50, value);
        }

        public double? awMittel
        {
            get => _awMittel;
            set => SetProperty(ref _awMittel, value);
        }

        public double? ca
        {
            get => _ca;
            set => SetProperty(ref _ca, value);
        }

        public double? cao
        {
            get => _cao;
            set => SetProperty(ref _cao, value);
        }

        public double? caco3
        {
            get => _caco3;
            set => SetProperty(ref _caco3, value);
        }

        public string? country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        public double? k
        {
            get => _k;
            set => SetProperty(ref _k, value);
        }

        public double? kdMittel
        {
            get => _kdMittel;
            set => SetProperty(ref _kdMittel, value);
        }

        public List<string>? machineTypes
        {
            // Falls back to a new one-item list built from machineType when no list is stored, so
            // a filter set through machineType alone still reads as a list. That list is rebuilt
            // on each read, so adding to it changes nothing stored. With neither set, the stored
            // null is returned.
            get => _machineTypes ?? (!string.IsNullOrEmpty(machineType)
                ? new List<string> {machineType}
                : _machineTypes);
            set => SetProperty(ref _machineTypes, value);
        }

        public double? massAma
        {
            get => _massAma;
            set => SetProperty(ref _massAma, value);
        }

        public double? mgo
        {
            get => _mgo;
            set => SetProperty(ref _mgo, value);
        }

        public double? mgco3
        {
            get => _mgco3;
            set => SetProperty(ref _mgco3, value);
        }

        public double? n
        {
            get => _n;
            set => SetProperty(ref _n, value);
        }

        public double? p
        {
            get => _p;
            set => SetProperty(ref _p, value);
        }

        public double? p205
        {
            get => _p205;
            set => SetProperty(ref _p205, value);
        }

        public double? s
        {
            get => _s;
            set => SetProperty(ref _s, value);
        }

        public double? so3
        {
            get => _so3;
            set => SetProperty(ref _so3, value);
        }

        public string? searchName
        {
            get => _searchName;
            set => SetProperty(ref _searchName, value);
        }

        public double? weight1L
        {
            get => _weight1L;
            set => SetProperty(ref _weight1L, value);
        }

        public string? machineType
        {
            get => _machineType;

            set
            {
                // SetProperty returns true only on an actual change, so machineTypes is
                // overwritten only then. Setting "A" stores the list ["A"] and setting null clears
                // the list. Setting the same value again leaves an edited list untouched.
                if (SetProperty(ref _machineType, value)) machineTypes = value is null ? null : new List<string> {value};
            }
        }

        public List<string>? countries
        {
            // Same fallback as machineTypes: with no stored list, a non-empty country reads as a
            // one-item list.
            get => _countries ?? (!string.IsNullOrEmpty(country)
                ? new List<string> {country!}
                : _countries);
            set
            {
                SetProperty(ref _countries, value);
                // A null list leaves country as it was. Otherwise country becomes the items joined
                // by spaces, so ["A", "B"] gives "A B". The getter never splits that back, since
                // the stored list then takes precedence.
                if (value is not null)
                    country = string.Join(" ", value.Select(x => x));
            }
        }
    }
}
