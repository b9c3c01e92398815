// Stand-in for the NaughtyAttributes inspector attributes the game uses: BoxGroup, Button, Required, ShowIf (plain, for running the game's scripts outside the engine).
// They only draw the Unity inspector, so here they just keep what they were given.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BoxGroupAttribute : Attribute
    {
        public string Name { get; private set; }

        public BoxGroupAttribute(string name = "")
        {
            Name = name;
        }
    }

    // Written [Button] or [Button("text")] on a method; the inspector shows it as a button.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
        public string Text { get; private set; }

        public ButtonAttribute(string text = null)
        {
            Text = text;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class RequiredAttribute : Attribute
    {
        public string Message { get; private set; }

        public RequiredAttribute(string message = null)
        {
            Message = message;
        }
    }

    // Shows the field in the inspector only while the named bool field, property or method is true.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition { get; private set; }

        public ShowIfAttribute(string condition)
        {
            Condition = condition;
        }
    }
}
