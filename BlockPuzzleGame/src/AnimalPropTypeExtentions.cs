/// <summary>
/// Maps animal prop types to toy types and tells which toys can break. ToToyType covers six types
/// and throws for any other, so it must only be called on toy props. IsToyBreakable is true for
/// Ball, Frisbee, Bone, Baloon and Slipper. RingToy maps to a toy but is not breakable, and every
/// other type returns false.
/// </summary>
public static class AnimalPropTypeExtentions {
    public static ToyType ToToyType(this AnimalPropType _this) {
        switch(_this){
            case AnimalPropType.Ball:
                return ToyType.Ball;
            case AnimalPropType.Bone:
                return ToyType.Bone;
            case AnimalPropType.Frisbee:
                return ToyType.Frisbee;
            case AnimalPropType.Baloon:
                return ToyType.Baloon;
            case AnimalPropType.Slipper:
                return ToyType.Slipper;
            case AnimalPropType.RingToy:
                return ToyType.RingToy;
            default:
                throw new System.Exception("Unsupported AnimalPropType '" + _this + "'");
        }
    }

    public static bool IsToyBreakable(this AnimalPropType _this) {
        switch(_this) {
            case AnimalPropType.Ball:
            case AnimalPropType.Frisbee:
            case AnimalPropType.Bone:
            case AnimalPropType.Baloon:
            case AnimalPropType.Slipper:
                return true;
            default: 
                return false;
        }
    }
}
