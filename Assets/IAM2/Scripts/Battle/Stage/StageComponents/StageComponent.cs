/*
 * Base for property components that must belong to a Stage. init throws for any other owner type,
 * so the stage property's cast of owner is always to a Stage.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StageComponent : PropertyComponent {
    
    protected StageComponent() {

    }

    public Stage stage {
        get {
            return (Stage)owner;
        }
    }

    public override void init(object owner, object prop, List<PropertyComponent> components) {
        if (! typeof(Stage).IsAssignableFrom(owner.GetType())) {
            throw new System.Exception(GetType().Name + ":StageComponent require Stage as owner instead of " + owner.GetType().Name);
        }
        base.init(owner, prop, components);
    }
}
