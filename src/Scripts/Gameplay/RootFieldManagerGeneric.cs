/*
 * Adds a registry of live fields to RootFieldManager: each instance adds itself in Awake and
 * removes itself in OnDestroy. Static methods find or destroy fields by name hash or by a child
 * object. Because the list is a static of the generic class, each type used as TMyClass gets its
 * own separate list. CreateFieldGeneric loads a field prefab through ResourceCache and applies the
 * name, position, depth and layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay
{
    public class RootFieldManagerGeneric<TMyClass> : RootFieldManager where TMyClass : RootFieldManager
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();

            // The cast yields null when this object is not a TMyClass, which the assert reports.
            TMyClass my = this as TMyClass;
            Vallara.VallaraDebug.NullAssert( my );
            s_fieldList.Add( my );
        }
        protected override void Update()
        {
            base.Update();
        }
        protected override void OnDestroy()
        {
            TMyClass my = this as TMyClass;
            Vallara.VallaraDebug.NullAssert( my );
            s_fieldList.Remove( my );

            base.OnDestroy();
        }
        #endregion

        #region statc method
        /// <summary>
        /// Destroy is deferred to the end of the frame, so OnDestroy removes each entry later and
        /// the list does not change during this loop.
        /// </summary>
        public static void ClearAllField()
        {
            foreach( TMyClass field in s_fieldList )
            {
                UnityEngine.Object.Destroy( field.gameObject );
            }
        }
        
        /// <summary>
        /// String names are compared by hash, so "MainUI" finds the field whose FieldName was set
        /// to "MainUI"; a null name throws.
        /// </summary>
        public static void ClearField( string i_name )
        {
            ClearField( i_name.GetHashCode() );
        }
        public static void ClearField( int i_nameHash )
        {
            TMyClass field = FindField( i_nameHash );
            if( field != null )
            {
                UnityEngine.Object.Destroy( field.gameObject );
            }
        }

        public static TMyClass FindField( string i_name )
        {
            return FindField( i_name.GetHashCode() );
        }
        /// <summary>
        /// Returns the first registered field with the hash, or null. Unnamed fields all share the
        /// hash of DEFAULT_NAME, so only the earliest of them is found.
        /// </summary>
        public static TMyClass FindField( int i_nameHash )
        {
            return s_fieldList.Find( ( TMyClass field ) => { return field.FieldNameHash == i_nameHash; } );
        }
        public static TMyClass FindFieldFromChildObject( UnityEngine.GameObject i_obj )
        {
            return s_fieldList.Find( ( TMyClass field ) => { return field.IsChildOf( i_obj ); } );
        }

        /// <summary>
        /// The field registers itself in Awake under its serialized name. Renaming it here still
        /// works for lookups, because FindField reads the current hash. The defaults place it at
        /// the center, on layer 0, with depth 0.
        /// </summary>
        protected static TMyClass CreateFieldGeneric( string i_resPath
                                          , string i_name       = null
                                          , int i_layer         = 0
                                          , float i_depth       = 0.0f
                                          , EPosition i_posType = EPosition.Center
                                          )
        {
            // 生成;
            GameObject field = GameSystem.ResourceCache.Instance.LoadGameObject( i_resPath );
            Vallara.VallaraDebug.NullAssert( field );

            // 引数反映
            TMyClass fieldClass = field.GetComponent<TMyClass>();
            Vallara.VallaraDebug.NullAssert( fieldClass );
            fieldClass.FieldName    = i_name ?? DEFAULT_NAME;
            fieldClass.PositionType = i_posType;
            fieldClass.CameraDepth  = i_depth;
            fieldClass.FieldLayer   = i_layer;

            return fieldClass;
        }
        #endregion

        #region private Field
        private static List<TMyClass> s_fieldList = new List<TMyClass>();
        #endregion
    }
}
