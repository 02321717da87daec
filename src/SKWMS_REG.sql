-- The module table that RegStrInfo.GetDataInfo(connectionString) reads with SELECT * FROM SKWMS_REG.
CREATE TABLE SKWMS_REG (
    Mkbh NVARCHAR(50),
    Mkmch NVARCHAR(100),
    State NVARCHAR(50),
    AllowNum NVARCHAR(50),
    Remark NVARCHAR(100)
);
