/*
 * Plain.Thing plus a second Twin, making Sample.Shared.Twin ambiguous.
 */
namespace Plain
{
    public class Thing { public int Value; }
}

namespace Sample.Shared
{
    public class Twin { }
}
