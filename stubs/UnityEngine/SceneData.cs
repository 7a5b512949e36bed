// Заглушка движка Unity (a stand-in for the Unity engine): то, что в Unity делают файл сцены и его загрузчик.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class SceneData
    {
        // Задать сериализуемое поле по имени, как в файле сцены
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            FieldInfo info = Fields(component.GetType()).FirstOrDefault(f => f.Name == field)
                ?? throw new MissingFieldException(component.GetType().Name, field);
            info.SetValue(component, value);
            return component;
        }

        // Префаб хранится вне сцены и сам не работает
        public static GameObject AsPrefab(this GameObject gameObject)
        {
            Frames.Objects.Remove(gameObject);
            foreach (var child in gameObject.transform._children)
                child.gameObject.AsPrefab();
            return gameObject;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
            }
        }

        // Как загрузчик Unity: пустые события, массивы и строки получают значения
        internal static void SetDefaults(Component component)
        {
            if (!(component is MonoBehaviour))
                return;

            foreach (var field in Fields(component.GetType()))
            {
                if (field.GetValue(component) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    continue;

                if (field.FieldType.IsSubclassOf(typeof(UnityEventBase)))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                else if (field.FieldType.IsArray)
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (field.FieldType == typeof(string))
                    field.SetValue(component, "");
            }
        }
    }
}
