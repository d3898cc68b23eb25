using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SELTEZA.UnityUtils
{
    /// <summary>
    /// Extensions to the <see cref="Transform"/> class that provide additional transform traversal methods and path conversion
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Returns a list of all transforms directly and indirectly attached to the current transform
        /// </summary>
        public static List<Transform> GetAllChildren(this Transform transform)
        {
            // Depth-first pre-order: each child is followed at once by all of its descendants,
            // before its next sibling.
            var children = new List<Transform>();
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = transform.GetChild(i);
                children.Add(child);
                if(child.childCount > 0)
                {
                    // Recursion depth equals the hierarchy depth below this transform.
                    children.AddRange(child.transform.GetAllChildren());
                }
            }
            return children;
        }

        /// <summary>
        /// Adds all transforms directly and indirectly attached to the current transform to a list
        /// </summary>
        public static List<Transform> GetAllChildren(this Transform transform, List<Transform> allChildren)
        {
            // Appends to the caller's list without clearing it, so existing entries are kept.
            // Descendants are gathered into temporary lists by the other overload.
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = transform.GetChild(i);
                allChildren.Add(child);
                if (child.childCount > 0)
                {
                    allChildren.AddRange(child.transform.GetAllChildren());
                }
            }
            return allChildren;
        }

        /// <summary>
        /// Returns all transforms directly attached to the current transform (direct children)
        /// </summary>
        public static List<Transform> GetAllDirectChildren(this Transform transform)
        {
            var children = new List<Transform>();
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                children.Add(transform.GetChild(i));
            }
            return children;
        }

        /// <summary>
        /// Adds all transforms directly attached to the current transform (direct children) to a list
        /// </summary>
        public static List<Transform> GetAllDirectChildren(this Transform transform, List<Transform> allDirectChildren)
        {
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                allDirectChildren.Add(transform.GetChild(i));
            }
            return allDirectChildren;
        }

        /// <summary>
        /// Returns a list of all components found on the direct children of the current transform
        /// </summary>
        public static List<T> GetComponentsInDirectChildren<T>(this Transform transform) where T : Component
        {
            var components = new List<T>();
            // Passing true includes inactive objects. The results also contain this transform and
            // all deeper descendants, which the loop then removes.
            transform.GetComponentsInChildren(true, components);
            var count = components.Count;
            for (int i = 0; i < count; i++)
            {
                if (components[i].transform.parent != transform)
                {
                    // After RemoveAt, the index steps back and the count shrinks, so the element
                    // that shifted into slot i is not skipped.
                    components.RemoveAt(i--);
                    count--;
                }
            }
            return components;
        }

        /// <summary>
        /// Adds all components found on the direct children of the current transform to a list
        /// </summary>
        public static List<T> GetComponentsInDirectChildren<T>(this Transform transform, List<T> components)
            where T : Component
        {
            // Unlike the overload above, this uses GetComponent, so it gets at most one component
            // per child.
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                var component = transform.GetChild(i).GetComponent<T>();
                if (component != null)
                {
                    components.Add(component);
                }
            }

            return components;
        }

        /// <summary>
        /// Returns the number of ancestors above the current transform (its depth in the hierarchy)
        /// </summary>
        public static int ChildDepth(this Transform transform)
        {
            // A root transform returns 0.
            int depth = 0;

            var child = transform;

            while (child.parent != null)
            {
                depth++;
                child = child.parent;
            }
            
            return depth;
        }

        /// <summary>
        /// Returns a string of the path to the current transform in the scene hierarchy
        /// </summary>
        public static string GetPathInScene(this Transform self)
        {
            if (self == null)
                return string.Empty;

            var parentScene = new StringBuilder();

            do
            {
                // Each name is put in front, so the path reads from root to leaf. Example: Root >
                // Arm > Hand gives "Root/Arm/Hand".
                parentScene.Insert(0, string.Format("/{0}", self.name));
                self = self.parent;
            } while (self != null);

            // Trimming drops the leading slash. It would also remove slashes at the ends of object
            // names.
            return parentScene.ToString().Trim('/');
        }

        /// <summary>
        /// Returns a bool if the given transform is an ancestor of the current transform
        /// </summary>
        public static bool HasAncestor(this Transform self, Transform ancestor)
        {
            if (self == null || ancestor == null)
                return false;

            do
            {
                // The transform counts as its own ancestor, so HasAncestor(t, t) is true.
                if (self == ancestor)
                    return true;

                self = self.parent;
            } while (self != null);

            return false;
        }
    }
}
