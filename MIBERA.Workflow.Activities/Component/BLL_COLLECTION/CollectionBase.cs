/*
 * Gives list-based collections two helpers that map database nulls to defaults: -1 for integers
 * and an empty string for text.
 */
using System;
using System.Collections.Generic;

namespace Component.BLL_COLLECTION  
{
    public class CollectionBase<T> : List<T>
    {
        protected int GetIntValue(Object value)
        {
            return (value == DBNull.Value) ? -1 : Convert.ToInt32(value);
        }

        protected string GetStringValue(Object value)
        {
            return (value == DBNull.Value) ? string.Empty : Convert.ToString(value);
        }

    }
}
