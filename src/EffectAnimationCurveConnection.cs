/*
 * Switches particle emission on and off from Animator float parameters. Each CurveGenericParam
 * names its parameter as prefix, particle system name and fieldName joined by underscores and
 * hashed with Animator.StringToHash, so "EAC_Smoke_Emit" drives fieldName "Emit" on a system named
 * Smoke. Start finds the animator, computes every hash and gathers each system's child particle
 * systems. Update then reads each float and passes it to UpdateParticleSystem, which sets emission
 * on the system and its children. CurveGenericParam also has a reflection-based Update that writes
 * a float into a named public field or property of any object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

public class EffectAnimationCurveConnection : MonoBehaviour
{
    [System.Serializable]
    public class CurveGenericParam
    {
        /// <summary>
        /// Set once the name, hash and reflection lookups are cached; while false, they are rebuilt
        /// on the next update.
        /// </summary>
        public bool initialized = false;
        public string fieldName = string.Empty;

        public string CombinedName;
        /// <summary>
        /// Holds the last value received, for inspection; nothing here reads it back.
        /// </summary>
        public float curveValue;
        [HideInInspector]
        public int paramId = 0;

        public TypeCode typeCode = new TypeCode();
        public FieldInfo fieldInfo = null;
        public PropertyInfo propertyInfo = null;

        /// <summary>
        /// Copies only fieldName, so the copy recomputes its hash and reflection data on first use.
        /// </summary>
        public CurveGenericParam(CurveGenericParam cgp)
        {
            this.fieldName = cgp.fieldName;
            initialized = false;
        }

        public void InitHashId(UnityEngine.Object instance)
        {
            // Must build the same string as the lazy paths in UpdateParticleSystem and Update, or
            // GetFloat would read a different parameter than the one cached later.
            paramId = Animator.StringToHash(prefix + "_" + instance.name + "_" + fieldName);
        }

        public void UpdateParticleSystem(float val, CurveDrivenParticleSystem cdps, CurveDrivenObject cdo)
        {
            curveValue = val;

            if (!initialized)
            {
                CombinedName = prefix + "_" + cdps.particleSystem.name + "_" + fieldName;
                paramId = Animator.StringToHash(prefix + "_" + cdps.particleSystem.name + "_" + fieldName);
                initialized = true;
            }

            bool b = false;
            // Emission turns on only above 0.99: 1.0 enables it, while 0.99 or 0.5 disables it, so
            // the curve acts as a switch.
            if (val > 0.99f) b = true;

            cdps.particleSystem.enableEmission = b;
            // The children gathered in Start include the root system itself, so its emission is
            // set again here.
            for (int i = 0; i < cdps.children.Count; i++)
            {
                cdps.children[i].enableEmission = b;
            }
        }

        public void Update(float val, UnityEngine.Object instance, CurveDrivenObject cdo)
        {
            curveValue = val;
            Type type = instance.GetType();

            if (!initialized)
            {
                CombinedName = prefix + "_" + instance.name + "_" + fieldName;
                paramId = Animator.StringToHash(prefix + "_" + instance.name + "_" + fieldName);

                // A public instance field is tried first, and a property only if no field matches;
                // if neither exists, later calls just store curveValue.
                fieldInfo = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance );

                if (fieldInfo != null)
                {
                    // The TypeCode picks the conversion below, and types other than bool, integer
                    // or floating point are left unwritten.
                    typeCode = Type.GetTypeCode(fieldInfo.FieldType);
                }
                else
                {
                    propertyInfo = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance );
                    if (propertyInfo != null)
                    {
                        typeCode = Type.GetTypeCode(propertyInfo.PropertyType);
                    }
                }
                initialized = true;
            }

            if (fieldInfo != null)
            {
                switch (typeCode)
                {
                    case TypeCode.Boolean:
                        {
                            bool b = false;
                            if (val > 0.99f)
                                b = true;
                            fieldInfo.SetValue(instance, b);
                        }
                        break;
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                        {
                            // The cast truncates toward zero: 2.7 becomes 2 and -1.5 becomes -1.
                            int integerVal = (int)(val);
                            fieldInfo.SetValue(instance, integerVal);
                        }
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                        fieldInfo.SetValue(instance, val);
                        break;
                }
            }
            else if (propertyInfo != null)
            {
                initialized = true;

                switch (typeCode)
                {
                    case TypeCode.Boolean:
                        {
                            bool b = false;
                            if (val > 0.99f)
                                b = true;
                            propertyInfo.SetValue(instance, b, null);
                        }
                        break;
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                        {
                            int integerVal = (int)(val);
                            propertyInfo.SetValue(instance, integerVal, null);
                        }
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                        propertyInfo.SetValue(instance, val, null);
                        break;
                }
            }
        }
    }

    [System.Serializable]
    public class CurveDrivenObject
    {
        public List<CurveGenericParam> paramList = new List<CurveGenericParam>();
    }

    [System.Serializable]
    public class CurveDrivenParticleSystem : CurveDrivenObject
    {
        public ParticleSystem particleSystem = null;
        public List<ParticleSystem> children = new List<ParticleSystem>();
    }

    public Animator animator;

    public List<CurveDrivenParticleSystem> curveDrivenObjects = new List<CurveDrivenParticleSystem>();
    public static string prefix = "EAC";

    void Start()
	{
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }


        // Hashes must exist before the first Update, because Update calls GetFloat with paramId
        // before UpdateParticleSystem would set it on its first call.
        InitHashIds();

        for(int cdsIdx = 0 ; cdsIdx < curveDrivenObjects.Count ; cdsIdx++)
        {
            CurveDrivenParticleSystem cdps = curveDrivenObjects[cdsIdx];
            // Entries without a particle system are skipped here, in InitHashIds and in Update.
            if (cdps.particleSystem)
            {
                // get all components of that type:
                ParticleSystem[] children = cdps.particleSystem.transform.GetComponentsInChildren<ParticleSystem>();

                // put them all in another list:
                cdps.children.AddRange(children);
            }
        }
    }

    void InitHashIds()
    {
        for(int cdsIdx = 0 ; cdsIdx < curveDrivenObjects.Count ; cdsIdx++)
        {
            CurveDrivenParticleSystem cdps = curveDrivenObjects[cdsIdx];
            if (cdps.particleSystem)
            {
                for (int paramIdx = 0; paramIdx < cdps.paramList.Count; paramIdx++)
                {
                    CurveGenericParam cgp = cdps.paramList[paramIdx];
                    cgp.InitHashId(cdps.particleSystem);
                }
            }   
        }
    }
    void Update()
    {
        // Runs every frame for every configured system and parameter, so emission follows the
        // animation continuously.
        for (int cdsIdx = 0; cdsIdx < curveDrivenObjects.Count; cdsIdx++)
        {
            CurveDrivenParticleSystem cdps = curveDrivenObjects[cdsIdx];
            if (cdps.particleSystem)
            {
                for (int paramIdx = 0; paramIdx < cdps.paramList.Count; paramIdx++)
                {
                    CurveGenericParam cgp = cdps.paramList[paramIdx];
                    float val = animator.GetFloat(cgp.paramId);
                    cgp.UpdateParticleSystem(val, cdps, cdps);
                }
            }
        }
    }
}
