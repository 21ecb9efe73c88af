

namespace FyberPlugin
{
	//-----User param enum------------
	//-----Sexual Orientation
	public enum UserSexualOrientation
	{straight,bisexual,gay,unknown}
	
	//-----Marital Status
	public enum UserMaritalStatus
	{single,relationship,married,divorced,engaged}
	
	//------Ethnicity
	public enum UserEthnicity
	{asian,black,hispanic,indian,middle_eastern,native_american,pacific_islander,white,other}
	
	// Gender
	public enum UserGender
	{male,female,other}
	
	// Education	
	public enum UserEducation
	{other,none,high_school,in_college,some_college,associates,bachelors,masters,doctorate}

 	// User Connection	
	public enum UserConnection
	{wifi, three_g}
	
}
