/*
 * Two plain data holders for an employee record and a variant of it. Every private field is
 * exposed through a get/set property with no checks, so any value is accepted, including 0 or
 * DateTime.MinValue. An instance that was never filled reports exactly those defaults.
 */
using System;


namespace GaldaZa
{
               /// <summary>
               /// The FK_ fields are plain long values; nothing in this class checks them against
               /// any other record or against each other.
               /// </summary>
               public class CL_EMPLOYEE
               {
                              private long ID_EMPLOYEE;
                              private long FK_ID_POST;
                              private long FK_ID_PERSON;
                              private long FK_ID_STATUS;
                              private long FK_ID_DOC_BASE;
                              /// <summary>
                              /// DATE_CREATE stays DateTime.MinValue until a caller sets it; the
                              /// class never fills it on its own.
                              /// </summary>
                              private DateTime DATE_CREATE;

                              public long propID_EMPLOYEE { get { return ID_EMPLOYEE; } set { ID_EMPLOYEE = value; } }

                              public long propFK_ID_POST { get { return FK_ID_POST; } set { FK_ID_POST = value; } }
                              
                              public long propFK_ID_PERSON { get { return FK_ID_PERSON; } set { FK_ID_PERSON = value; } }
                              
                              public long propFK_ID_STATUS { get { return FK_ID_STATUS; } set { FK_ID_STATUS = value; } }
                              
                              public long propFK_ID_DOC_BASE { get { return FK_ID_DOC_BASE; } set { FK_ID_DOC_BASE = value; } }
                              
                              public DateTime propDATE_CREATE { get { return DATE_CREATE; } set { DATE_CREATE = value; } }

               }


               /// <summary>
               /// Same shape as CL_EMPLOYEE, except that FK_ID_STATUS is absent and
               /// FK_ID_DOC_BASE_MISS is added beside FK_ID_DOC_BASE. The two classes share no base
               /// type, so a change to one is not reflected in the other.
               /// </summary>
               public class CL_EMPLOYEE_MISS
                              {
                                             private long ID_EMPLOYEE;
                                             private long FK_ID_POST;
                                             private long FK_ID_PERSON;
                                             private long FK_ID_DOC_BASE;
                                             private long FK_ID_DOC_BASE_MISS;
                                             private DateTime DATE_CREATE;

                                             public long propID_EMPLOYEE { get { return ID_EMPLOYEE; } set { ID_EMPLOYEE = value; } }

                                             public long propFK_ID_POST { get { return FK_ID_POST; } set { FK_ID_POST = value; } }

                                             public long propFK_ID_PERSON { get { return FK_ID_PERSON; } set { FK_ID_PERSON = value; } }

                                             public long propFK_ID_DOC_BASE { get { return FK_ID_DOC_BASE; } set { FK_ID_DOC_BASE = value; } }

                                             /// <summary>
                                             /// FK_ID_DOC_BASE_MISS is stored separately from
                                             /// FK_ID_DOC_BASE; setting one leaves the other at its
                                             /// own value, which is 0 if never set.
                                             /// </summary>
                                             public long propFK_ID_DOC_BASE_MISS { get { return FK_ID_DOC_BASE_MISS; } set { FK_ID_DOC_BASE_MISS = value; } }

                                             public DateTime propDATE_CREATE { get { return DATE_CREATE; } set { DATE_CREATE = value; } }
                              }

}
