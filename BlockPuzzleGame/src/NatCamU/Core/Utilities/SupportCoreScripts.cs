using UnityEngine;

namespace NatCamU.Core.Utilities {
    ///   <summary> Prevent an item from being documented. </summary>
    ///   <param name="id">The id that was given to the method or class.</param>
    ///   <param name="sid">Secondary id for generating multi-level documentation.</param>
    [System.AttributeUsageAttribute(System.AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public class NoDocAttribute : System.Attribute {
        /// <summary>
        /// The constructors store nothing, so no instance can report its ids. The ids exist only as
        /// arguments in the declaration. A NoDoc-derived attribute may appear once per item and is
        /// not passed on to subclasses of the item.
        /// </summary>
        public NoDocAttribute (int id) {}

        public NoDocAttribute (int id, int sid) {}
    }

        ///   <summary> Prevents an item from being documented. Used to declare custom documentations. </summary>
        ///   <param name="id">The secondary id that was given to the method or class.</param>
    [System.AttributeUsageAttribute(System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event, Inherited = false, AllowMultiple = true)]
    public class NoCodeAttribute : System.Attribute {
        /// <summary>
        /// AllowMultiple is true, so several ids can be stacked on one member. CoreCode, ExtCode
        /// and ProCode take this usage from this class.
        /// </summary>
        public NoCodeAttribute (int id) {}
    }

        ///   <summary> Prevents an item from being added (tagged) in the documentation's reference list. </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event, Inherited = false, AllowMultiple = false)]
    public class NoRefAttribute : System.Attribute {
        /// <summary>
        /// With params, one attribute can carry any number of ids, including none.
        /// </summary>
        public NoRefAttribute (params int[] id) {}
    }

        ///   <summary> Prevent an item from being documented. Used for core item documentation. </summary>
        ///   <param name="id">The id that was given to the member.</param>
    public class CoreDocAttribute : NoDocAttribute {
        /// <summary>
        /// The Core, Ext and Pro variants add no data. Only their type tells the documentation sets
        /// apart.
        /// </summary>
        public CoreDocAttribute (int id) : base(id) { }

        /// <summary>
        /// Arguments are passed on by position: the first fills the base's id parameter and the
        /// second fills sid.
        /// </summary>
        public CoreDocAttribute (int sid, int id) : base(sid, id) { }
    }

        ///   <summary> Prevents an item from being documented. Used to declare custom documentations. </summary>
        ///   <param name="id">The secondary id that was given to the member.</param>
    public class CoreCodeAttribute : NoCodeAttribute {
        public CoreCodeAttribute (int id) : base(id) {}
    }

        ///   <summary> Do not add this item to the Core documentation's reference list. </summary>
    public class CoreRefAttribute : NoRefAttribute {
        /// <param name="ids">A list of ids, defined per documentation, that are to be skipped from reference list.</param>
        public CoreRefAttribute (params int[] ids) : base(ids) {}
    }

        ///   <summary> Prevent an item from being documented. Used for EasyMovieTexture pro documentation. </summary>
        ///   <param name="id">The id that was given to the member.</param>
    public class ExtDocAttribute : NoDocAttribute {
        public ExtDocAttribute (int id) : base(id) { }

        public ExtDocAttribute (int sid, int id) : base(sid, id) { }
    }

        ///   <summary> Prevents an item from being documented. Used to declare custom documentations. </summary>
        ///   <param name="id">The secondary id that was given to the member.</param>
    public class ExtCodeAttribute : NoCodeAttribute {
        public ExtCodeAttribute (int id) : base(id) {}
    }

        ///   <summary> Do not add this item to the EasyMovieTexture pro documentation's reference list. </summary>
    public class ExtRefAttribute : NoRefAttribute {
        /// <param name="ids">A list of ids, defined per documentation, that are to be skipped from reference list.</param>
        public ExtRefAttribute (params int[] ids) : base(ids) {}
    }

        ///   <summary> Prevent an item from being documented. Used for pro item documentation. </summary>
        ///   <param name="id">The id that was given to the member.</param>
    public class ProDocAttribute : NoDocAttribute {
        public ProDocAttribute (int id) : base(id) { }

        public ProDocAttribute (int sid, int id) : base(sid, id) { }
    }

        ///   <summary> Prevents an item from being documented. Used to declare custom documentations. </summary>
        ///   <param name="id">The secondary id that was given to the member.</param>
    public class ProCodeAttribute : NoCodeAttribute {
        public ProCodeAttribute (int id) : base(id) {}
    }

        ///   <summary> Do not add this item to the NatCam pro documentation's reference list. </summary>
    public class ProRefAttribute : NoRefAttribute {
        /// <param name="ids">A list of ids, defined per documentation, that are to be skipped from reference list.</param>
        public ProRefAttribute (params int[] ids) : base(ids) {}
    }
}
