/*
 * Helpers for GameObjects: checking for, fetching or adding, disabling and removing components,
 * casting the transform to RectTransform, combining the renderer bounds of a hierarchy, and
 * sorting a list by name. T is constrained to Component, so the null comparisons use
 * UnityEngine.Object's equality, and a destroyed component counts as missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarleRex
{
    public static class GameObjectExtensions
    {
        public static bool HasComponent<T>(this GameObject i_Instance) where T : Component
        {
            return i_Instance.GetComponent<T>() != null;
        }

        public static T GetOrAddComponent<T>(this GameObject i_Instance) where T : Component
        {
            T result = i_Instance.GetComponent<T>();

            // Adds a component only when none exists, so repeated calls return the same instance.
            if (result == null)
                result = i_Instance.AddComponent<T>();

            return result;
        }

        public static bool DisableBehaviour<T>(this GameObject i_Instance) where T : Behaviour
        {
            T component = i_Instance.GetComponent<T>();

            // Only the first component of type T is disabled. False means none was found.
            if (component == null)
                return false;

            component.enabled = false;
            return true;
        }

        public static bool RemoveAllComponents<T>(this GameObject i_Instance) where T : Component
        {
            bool retVal = false;

            T[] components = i_Instance.GetComponents<T>();

            // Returns true if any component was found, even outside play mode where nothing is
            // destroyed. In play mode, Destroy takes effect at the end of the frame.
            for (int i = components.Length - 1; i >= 0; --i)
            {
                retVal = true;

                if (Application.isPlaying)
                    UnityEngine.Object.Destroy(components[i]);
            }

            return retVal;
        }

        public static RectTransform GetRectTransform(this GameObject i_Instance)
        {
            // Throws InvalidCastException when the transform is not a RectTransform.
            return (RectTransform)i_Instance.transform;
        }

        public static Bounds GetBounds(this GameObject i_Instance)
        {
            Renderer[] renderers = i_Instance.GetComponentsInChildren<Renderer>();
            // With no renderers in the hierarchy, the result is a zero-size Bounds at the origin.
            if (renderers.Length <= 0)
                return default(Bounds);

            // Start with first bounds
            Bounds result = renderers[0].bounds;

            // Encapsulate all other bounds
            for (int i = 1, n = renderers.Length; i < n; ++i)
                result.Encapsulate(renderers[i].bounds);

            // Align with local position
            result.center -= i_Instance.transform.localPosition;

            return result;
        }

        public static void SortByName(this List<GameObject> i_Instance)
        {
            // string.Compare uses culture-sensitive ordering, and List.Sort is not stable, so
            // objects with equal names may swap places.
            i_Instance.Sort((go1, go2) => string.Compare(go1.name, go2.name));
        }
    }
}
