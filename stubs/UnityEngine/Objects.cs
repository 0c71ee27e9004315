// A plain stand-in for Unity: objects, components and transforms, as the game's scripts use them. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static implicit operator bool(Object o)
        {
            // Only a null reference gives false; Unity also gives false for an object that has
            // been destroyed.
            return !ReferenceEquals(o, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject g = original as GameObject;
            GameObject copy = Copy(g);
            copy.transform.position = g.transform.position;
            return copy as T;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject copy = Copy(original as GameObject);
            copy.transform.SetParent(parent);
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = Copy(original as GameObject);
            copy.transform.position = position;
            return copy as T;
        }

        // A new object in the scene with copies of the original's components (their fields too) and children.
        static GameObject Copy(GameObject original)
        {
            // Unlike Unity, the copy gets no (Clone) suffix on its name.
            GameObject copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            foreach (Component c in original.components)
                copy.components.Add(c.CopyTo(copy));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject).transform.SetParent(copy.transform);
            return copy;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.Destroy(obj as GameObject, t);
        }
    }

    public class GameObject : Object
    {
        public List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        // As in Unity, a new object stands in the scene; a prefab is one that the host takes out of it.
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public static GameObject Find(string name)
        {
            return Engine.Active().FirstOrDefault(g => g.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        internal Component CopyTo(GameObject g)
        {
            // Copies every field shallowly, so lists and references still point at the original's;
            // Unity copies serialized fields and remaps references within the copy.
            Component c = (Component)MemberwiseClone();
            c.gameObject = g;
            if (c is MonoBehaviour b) b.started = false;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    // No rotation or scale: a child's position is its parent's plus its own local position.
    public class Transform
    {
        public GameObject gameObject;
        public Transform parent;
        public List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set
            {
                Vector3 p = parent == null ? new Vector3(0, 0, 0) : parent.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        public void SetParent(Transform p)
        {
            // The local position stays, so the world position changes, and the old parent keeps
            // this child; Unity keeps the world position and detaches it.
            Engine.scene.Remove(gameObject);
            parent = p;
            p.children.Add(this);
        }
    }
}
