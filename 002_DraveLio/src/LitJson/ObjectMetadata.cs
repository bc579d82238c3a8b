/*
 * Describes a type for JSON conversion: its element type, whether it is treated as a dictionary,
 * and a table of its properties by name. Each member is a plain get and set over its backing
 * field.
 */
using System;
using System.Collections.Generic;

namespace LitJson
{
    internal struct ObjectMetadata
    {
        private Type element_type;
        private bool is_dictionary;
        private IDictionary<string, PropertyMetadata> properties;

        public Type ElementType
        {
            get
            {
                // An unset element type reads as JsonData, so a default instance reports JsonData,
                // while Properties stays null until assigned.
                if (element_type == null)
                {
                    return typeof(JsonData);
                }
                return element_type;
            }
            set
            {
                element_type = value;
            }
        }

        public bool IsDictionary
        {
            get
            {
                return is_dictionary;
            }
            set
            {
                is_dictionary = value;
            }
        }

        public IDictionary<string, PropertyMetadata> Properties
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
            }
        }
    }
}
