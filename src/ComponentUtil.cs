/*
 * Extension helpers for Unity GameObjects and Components. One pair fetches a component of type T
 * or attaches one when none exists. The other overloads turn GetComponent into a try-style call
 * that returns whether a component was found and hands it back through an out parameter. The
 * Component overloads search the GameObject the component belongs to.
 */
using UnityEngine;

public static class ComponentUtil
{
    public static T AddOrGetComponent<T>(this GameObject obj) where T:Component
    {
        // A null object yields null instead of throwing. Unity's overloaded equality is used here,
        // so a destroyed object also counts as null.
        if (obj == null)
            return null;
        var comp = obj.GetComponent<T>();
        // The component is added only when the lookup found none, so repeated calls return the
        // same instance.
        if (comp == null)
            comp = obj.AddComponent<T>();
        return comp;
    }

    public static T AddOrGetComponent<T>(this Component obj) where T : Component
    {
        if (obj == null)
            return null;
        var comp = obj.GetComponent<T>();
        if (comp == null)
            comp = obj.gameObject.AddComponent<T>();
        return comp;
    }

    public static bool GetComponent<T>(this GameObject obj, out T comp) where T:Component
    {
        comp = obj.GetComponent<T>();
        // Unity's equality is used here, so a missing component gives false with comp left null.
        return comp != null;
    }

    public static bool GetComponent<T>(this Component obj, out T comp) where T : Component
    {
        comp = obj.GetComponent<T>();
        return comp != null;
    }

    public static bool GetComponent(this GameObject obj, string tp, out Component comp)
    {
        // The string overload finds the component by its type name.
        comp = obj.GetComponent(tp);
        return comp != null;
    }

    public static bool GetComponent(this Component obj, string tp, out Component comp)
    {
        comp = obj.GetComponent(tp);
        return comp != null;
    }

    public static bool GetComponent(this GameObject obj, System.Type tp, out Component comp)
    {
        comp = obj.GetComponent(tp);
        return comp != null;
    }
    
    public static bool GetComponent(this Component obj, System.Type tp, out Component comp)
    {
        comp = obj.GetComponent(tp);
        return comp != null;
    }
}
