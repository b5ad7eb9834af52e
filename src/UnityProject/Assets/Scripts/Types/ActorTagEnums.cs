// Actor classification tags (ActorTags); no values are named in code.
public enum TagDifficulty { }
public enum TagBiome { }
public enum TagSpeed { }
public enum TagOffense { }
public enum TagDefense { }
