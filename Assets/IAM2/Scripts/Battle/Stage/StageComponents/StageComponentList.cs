/*
 * Reads a stage's setup from its property object for Stage.setComponentList: the music name, the
 * background sprite collection and sprite names, the enemy info panel resource name, and pointers
 * that resolve to the StageStory and EnemyGenerator components. getPropertyType tells the
 * component system which property class backs this component.
 */
using System.Collections.Generic;

public class StageComponentList : StageComponent {
    public StageComponentList() {

    }

    StageComponentListProperty property {
        get {
            return (StageComponentListProperty)_property;
        }
    }

    public override System.Type getPropertyType() {
        return typeof(StageComponentListProperty);
    }

    public class StageComponentListProperty {
        public string backgroundSpriteCollectionName;
        public List<string> backgroundSpriteNames;
        /// <summary>
        /// Defaults to "gameplay" unless the property data sets another name.
        /// </summary>
        public string bgmName = "gameplay";
        public PropertyComponentPointer stageStory;
        public PropertyComponentPointer enemyGenerator;
        public string enemyInfoPanelName;
    }

    public string getBgmName() {
        return property.bgmName;
    }

    public string getBackgroundSpriteCollectionName() {
        return property.backgroundSpriteCollectionName;
    }

    public List<string> getBackgroundSpriteNames() {
        return property.backgroundSpriteNames;
    }

    public StageStory getStageStory() {
        // A missing story pointer gives null, which Stage treats as having no scripts to show.
        if (property.stageStory == null) {
            return null;
        }
        return (StageStory)property.stageStory.findComponentBy(this);
    }

    public EnemyGenerator getEnemyGenerator() {
        // Resolved through the base getComponentBy helper. Stage calls into the result without
        // null checks.
        return (EnemyGenerator)getComponentBy(property.enemyGenerator);
    }

    public string getEnemyInfoPanelName() {
        return property.enemyInfoPanelName;
    }
}
