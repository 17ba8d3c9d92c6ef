namespace IxviVex
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Non-generic wrapper around an ArrayList that holds only Country items added through Add.
    /// </summary>
    public class CountryListCollection : IEnumerable
    {
        private ArrayList countries_ = new ArrayList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator GetEnumerator() => 
            this.countries_.GetEnumerator();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Country country)
        {
            this.countries_.Add(country);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            this.countries_.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(Country country)
        {
            // Removes only the first match found by Equals. A missing item is ignored.
            this.countries_.Remove(country);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(Country country) => 
            this.countries_.Contains(country);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Country[] ToArray() => 
            ((Country[]) this.countries_.ToArray(typeof(Country)));

        public int Count {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 
                this.countries_.Count;
        }

        public Country this[int index] {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 
                ((Country) this.countries_[index]);
        }
    }
}
