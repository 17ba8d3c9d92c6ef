using System;
using System.Collections;

namespace IxviVex
{
    /// <summary>
    /// Provides a collection of Country objects, representing known countries.
    /// </summary>
    public class CountryListCollection : IEnumerable
    {
        /// <summary>
        /// Only Add puts items in, and it accepts only Country, which keeps the casts in the
        /// indexer and ToArray valid.
        /// </summary>
        private ArrayList _countries;

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                int retval = _countries.Count;
                return retval;
            }
        }

        /// <summary>
        /// Indexes the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public Country this[int index]
        {
            get
            {
                Country retval = (Country)_countries[index];
                return retval;
            }
        }

        #region constructor

        internal CountryListCollection()
        {
            _countries = new ArrayList();
        }

        internal CountryListCollection(int numberCountries)
        {
            // The argument only reserves capacity; Count still starts at 0.
            _countries = new ArrayList(numberCountries);
        }

        #endregion

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            IEnumerator enumerator = _countries.GetEnumerator();
            return enumerator;
        }

        /// <summary>
        /// Adds the specified country.
        /// </summary>
        /// <param name="country">The country.</param>
        public void Add(Country country)
        {
            _countries.Add(country);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            _countries.Clear();
        }

        /// <summary>
        /// Removes the specified country.
        /// </summary>
        /// <param name="country">The country.</param>
        public void Remove(Country country)
        {
            // Country does not override Equals, so Remove and Contains match by reference, not by
            // name or code.
            _countries.Remove(country);
        }

        /// <summary>
        /// Determines whether the collection contains the specified country.
        /// </summary>
        /// <param name="country">The country.</param>
        /// <returns>
        /// <c>true</c> if the collection contains the country; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Country country)
        {
            bool retval = _countries.Contains( country );
            return retval;
        }

        /// <summary>
        /// Copies the countries to an array.
        /// </summary>
        /// <returns></returns>
        public Country[] ToArray()
        {
            // Returns a new array each time, so changing it does not change the collection.
            Country[] retval = (Country[])_countries.ToArray( typeof( Country ) );
            return retval;
        }
    }
}
