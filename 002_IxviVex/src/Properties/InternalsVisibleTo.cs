// The tests of this add-on (tests/002.Tests) reach its internal classes (Addresses4act, the settings, the subscription).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("002.Tests")]
