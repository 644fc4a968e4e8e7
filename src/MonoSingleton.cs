/*
 * Generic lazy singleton for MonoBehaviour types. The first UniqueInstance read finds an existing
 * T in the scene or creates a GameObject carrying one.
 */
using UnityEngine;
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T instance = null;

    public static T UniqueInstance
    {
        get
        {
            if ( instance == null )
            {
                instance = ( T )MonoBehaviour.FindObjectOfType( typeof( T ) );
 
                if ( instance == null )
                {
                    string typeName = typeof( T ).ToString() ;

                    instance = new GameObject( typeName, typeof( T ) ).GetComponent< T >();
                    // Only a newly created instance is passed here; an instance found in the scene
                    // is not.
                    Util.AddDontDestroyOnLoadObject( instance.gameObject );
                }
            }

            return instance;
        }
    }

    public void Create(){}
}
