/// <summary>
/// Lets files without <c>using WelmeTix;</c> name the manual singleton; the instance storage is
/// WelmeTix.SingletonManual&lt;T&gt;'s.
/// </summary>
public abstract class SingletonManual<T> : WelmeTix.SingletonManual<T> where T : WelmeTix.SingletonManual<T>
{
}
