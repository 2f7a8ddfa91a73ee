/// <summary>
/// Creates one shared T the first time Instance is read, using T's parameterless constructor.
/// </summary>
public class Singleton<T> where T : new() {
    private static T instance;

    public static T Instance {
        get {
            if(instance == null) instance = new T();
            return instance;
        }
    }
}
