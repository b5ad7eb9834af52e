// Parameter types of the old menu interface IMenu (nothing implements it).
public class Menu { }

public class MenuLayout { }
